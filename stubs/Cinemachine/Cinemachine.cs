// Stand-in for Cinemachine, written for this project: the noise values are kept, no camera moves.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class SignalSourceAsset : ScriptableObject { }
    public class NoiseSettings : SignalSourceAsset { }
    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float AmplitudeGain;
        public float FrequencyGain;
        public NoiseSettings NoiseProfile;
    }
}
