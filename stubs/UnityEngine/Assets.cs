// Stand-in for Unity's animation, audio and rendering components and assets, written for this project.
// Animation clips are not played, and nothing is drawn or heard: the values are kept for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly List<string> triggers = new List<string>();

        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        /// <summary>
        /// The damping arguments are ignored and the value is set at once; Unity eases toward it
        /// over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => floats[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);

        // For the host: read the parameters back.
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public int TriggerCount(string name) => triggers.FindAll(t => t == name).Count;
    }

    public class AudioClip : Object { }

    public class AudioBehaviour : Behaviour { }

    public class AudioSource : AudioBehaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public List<AudioClip> oneShots { get; } = new List<AudioClip>();

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public class Renderer : Component
    {
        public Material[] materials;

        public Material material
        {
            // Returns the first material itself; Unity's Renderer.material gives an instance copy
            // for this renderer.
            get => materials.Length > 0 ? materials[0] : null;
            set => materials = new[] { value };
        }
    }

    public class SkinnedMeshRenderer : Renderer { }
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
