/*
 * Applies per-attack feel from an AttackSO: a short shove through the CharacterController and a
 * temporary switch of the Cinemachine Perlin noise to the attack profile. Awake sets the idle
 * noise values. Each public call restarts any running coroutine of its kind, and the shake
 * coroutine restores the idle values when it ends.
 */
using Unity.Cinemachine;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerSwordEffects : MonoBehaviour
{
    [Header("Camera Shake")]
    public GameObject virtualCamera;
    public float NormalshakeAmplitude = 1.2f;
    public float NormalshakeFrequency = 2.0f;
    public NoiseSettings attackNoiseProfile;
    public NoiseSettings NormalNoiseProfile;

    CharacterController controller;
    Coroutine pushRoutine;

    CinemachineBasicMultiChannelPerlin noise;
    Coroutine shakeRoutine;

    void Awake()
    {
        controller = GetComponent<CharacterController>();

        // Without a virtual camera or a Perlin component, noise stays null and every shake is
        // skipped.
        if (virtualCamera != null)
            noise = virtualCamera.GetComponent<CinemachineBasicMultiChannelPerlin>();

        if (noise == null)
            return;

        noise.AmplitudeGain = NormalshakeAmplitude;
        noise.FrequencyGain = NormalshakeFrequency;
        noise.NoiseProfile = NormalNoiseProfile;
    }

    public void ApplyAttackPush(AttackSO attack)
    {
        if (attack.pushForce <= 0f || attack.pushDuration <= 0f)
            return;

        if (pushRoutine != null)
            StopCoroutine(pushRoutine);

        pushRoutine = StartCoroutine(PushForward(attack));
    }

    System.Collections.IEnumerator PushForward(AttackSO attack)
    {
        float timer = 0f;

        // Direction based on player scale (standard for 2.5D character flipping)
        float direction = Mathf.Sign(transform.localScale.z);

        // 2.5D Forward/Backward axis is typically Vector3.right
        Vector3 pushDirection = Vector3.right * direction;

        // Moves pushForce units per second for pushDuration seconds, about 1.2 * 0.12 ≈ 0.14 units
        // with the defaults, as far as collisions allow.
        while (timer < attack.pushDuration)
        {
            controller.Move(pushDirection * attack.pushForce * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    public void PlayCameraShake(AttackSO attack)
    {
        if (noise == null || attackNoiseProfile == null)
            return;

        // A stopped shake skips its restore step, but the new routine restores the same idle
        // values when it finishes.
        if (shakeRoutine != null)
            StopCoroutine(shakeRoutine);

        shakeRoutine = StartCoroutine(CameraShakeRoutine(attack));
    }

    System.Collections.IEnumerator CameraShakeRoutine(AttackSO attack)
    {
        // Switch to attack profile
        noise.NoiseProfile = attackNoiseProfile;
        noise.AmplitudeGain = attack.cameraShakeAmplitude;
        noise.FrequencyGain = attack.cameraShakeFrequency;

        // This is scaled time, so at timeScale 0 the shake holds until time resumes.
        yield return new WaitForSeconds(attack.cameraShakeDuration);

        // Back to default idle shake
        noise.AmplitudeGain = NormalshakeAmplitude;
        noise.FrequencyGain = NormalshakeFrequency;
        noise.NoiseProfile = NormalNoiseProfile;
    }
}
