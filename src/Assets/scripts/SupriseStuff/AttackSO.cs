/*
 * Data asset for one attack: animator override, damage, sound, heavy flag, stamina cost and lock
 * time, plus the push and camera-shake values that PlayerSwordEffects reads when the attack plays.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SMART/Normal Attack")]
public class AttackSO : ScriptableObject
{
    public AnimatorOverrideController animatorOV;
    public float damage;

    [Header("Sound")]
    public AudioClip attackSFX;

    [Header("Heavy Attack")]
    public bool isHeavyAttack;

    [Header("Attack Push (2.5D)")]
    public float pushForce = 1.2f;
    public float pushDuration = 0.12f;

    [Header("Camera Shake")]
    public float cameraShakeAmplitude = 1f;
    public float cameraShakeFrequency = 2f;
    public float cameraShakeDuration = .12f;

    public float staminaCost = 30f;
    public float heavyLockTime = .6f; // ⏳ DURATION
}
