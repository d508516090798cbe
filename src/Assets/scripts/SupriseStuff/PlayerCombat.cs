/*
 * Plays a combo from a ComboSO while the sword is drawn: a left click, or the mobile sword button
 * when mobile controls are on, takes the attack at comboIndex, swaps its override controller into
 * the Animator, plays its sound, push and camera shake, and steps the index around the list. A
 * pause longer than comboResetTime sends the combo back to its first attack, and a heavy attack
 * blocks new ones for its heavyLockTime.
 */
using UnityEngine;

public class PlayerCombat : MonoBehaviour
{
    [Header("Combo")]
    public ComboSO combo;
    public float comboResetTime = 1f;

    [Header("References")]
    public Animator animator;
    public Sword_Drawn sword_Drawn;
    public PlayerSwordEffects swordEffects;
    public AudioSource audioSource;

    [Header("Platform")]
    private bool isMobile = false;
    public MobileControlManager MobileControlManager;

    int comboIndex;
    float lastAttackTime;
    float heavyLockTimer;

    void Update()
    {
        heavyLockTimer -= Time.deltaTime;

        // Combo goes back to the first attack after a pause
        if (Time.time - lastAttackTime > comboResetTime)
            comboIndex = 0;

        if (!isMobile && Input.GetMouseButtonDown(0))
        {
            Attack();
        }

        // Read after the click check, so a change of platform takes effect from the next frame.
        isMobile = this.MobileControlManager.isMobileControls;
    }

    // Sword button on mobile
    public void SwordAttackButton()
    {
        if (!isMobile) return;
        Attack();
    }

    void Attack()
    {
        if (!sword_Drawn.isSwordDrawn) return;
        if (heavyLockTimer > 0f) return;

        AttackSO attack = combo.attacks[comboIndex];

        // The hit itself comes from the clip's event (SwordDamage.ApplyDamage)
        animator.runtimeAnimatorController = attack.animatorOV;
        animator.SetTrigger("Attack");

        if (attack.attackSFX != null)
            audioSource.PlayOneShot(attack.attackSFX);

        swordEffects.ApplyAttackPush(attack);
        swordEffects.PlayCameraShake(attack);

        if (attack.isHeavyAttack)
            heavyLockTimer = attack.heavyLockTime;

        comboIndex = (comboIndex + 1) % combo.attacks.Count;
        lastAttackTime = Time.time;
    }
}
