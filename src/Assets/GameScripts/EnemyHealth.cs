/*
 * Tracks an enemy's health, keeps it within 0..maxHealth, and drives a slider that eases toward
 * the new health fraction instead of jumping. When health reaches zero, isDie is set, the Die
 * trigger fires and xpValue is awarded; the isDie guard in TakeDamage keeps that from happening
 * twice. Other scripts read isDie and call FlipCanvas when they mirror the body.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealth : MonoBehaviour
{
    [Header("Health")]
    public float maxHealth = 100f;
    public float currentHealth;
    public float smoothSpeed = 5f;

    [Header("UI")]
    public Slider healthSlider;
    public Transform healthCanvas;

    [Header("Test Damage")]
    public float testDamage = 20f;
    [Header("Player Reward")]
    public int xpValue = 10;

    [Header("State")]
    public bool isDie = false;
    public XP xP;

    Animator animator;
    float targetHealthPercent;

    void Start()
    {
        currentHealth = maxHealth;    
        targetHealthPercent = 1f;

        animator = GetComponentInChildren<Animator>();

        if (healthSlider)
        {
            healthSlider.maxValue = 1f;
            healthSlider.value = 1f;
        }
    }

    void Update()
    {
        if (healthSlider)
        {
            // Lerping by deltaTime * smoothSpeed closes part of the gap each frame. For example,
            // at 60 fps with smoothSpeed 5, about 8% of the remaining difference closes per frame.
            healthSlider.value = Mathf.Lerp(
                healthSlider.value,
                targetHealthPercent,
                Time.deltaTime * smoothSpeed
            );
        }
    }

    // ⚔️ Called when attacked
    public void TakeDamage(float damage)
    {
        if (isDie)
            return;

        currentHealth -= damage;
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);

        targetHealthPercent = currentHealth / maxHealth;

        animator.SetTrigger("TakeDamage");
        if (currentHealth <= 0f)
        {
            Die();
        }
    }

    void Die()
    {
        isDie = true;
        // Awards XP through the assigned xP reference, or through XP.Instance when none is
        // assigned.
        animator.SetTrigger("Die");
        (xP != null ? xP : XP.Instance).AddXP(xpValue);
        Debug.Log("🕷️ Spider DIED");

    }

    public void FlipCanvas(float ZScale)
    {
        if (!healthCanvas)
            return;

        Vector3 canvasScale = healthCanvas.localScale;

        if (ZScale < 0)
            canvasScale.x = -1f;
        else 
            canvasScale.x = 1f;

        healthCanvas.localScale = canvasScale;
    }
}
