/*
 * Damages EnemyHealth components on enemyLayer inside a sphere around castPoint when ApplyDamage
 * is called. The damage value comes from the "SwordDamage" PlayerPrefs level, which is re-checked
 * every frame.
 */
using UnityEngine;

public class SwordDamage : MonoBehaviour
{
    [Header("Damage Settings")]
    public float radius = 1.2f;
    public float damage;
    public LayerMask enemyLayer;

    [Header("Cast Point")]
    public Transform castPoint;

    private int lastDamageLevel = -1;

    void Start()
    {
        ApplySwordDamage(force: true);
    }

    void Update()
    {
        ApplySwordDamage(force: false);
    }

    // ================= DAMAGE LOGIC =================

    void ApplySwordDamage(bool force)
    {
        int level = PlayerPrefs.GetInt("SwordDamage", 0);
        level = Mathf.Clamp(level, 0, 2);

        // Only a changed level rewrites damage, though Start forces it once, so a value set in the
        // Inspector is replaced.
        if (!force && level == lastDamageLevel)
            return;

        lastDamageLevel = level;

        // Levels 0, 1 and 2 map to 15, 20 and 30, and the clamp ensures one case always matches.
        switch (level)
        {
            case 0:
                damage = 15f;
                break;

            case 1:
                damage = 20f;
                break;

            case 2:
                damage = 30f;
                break;
        }
    }

    // ================= PUBLIC API =================

    public void ApplyDamage()
    {
        if (castPoint == null)
        {
            Debug.LogWarning("Cast Point not assigned!");
            return;
        }

        Collider[] hits = Physics.OverlapSphere(castPoint.position, radius, enemyLayer);

        foreach (var hit in hits)
        {
            // Colliders in range with no EnemyHealth on the same object are ignored.
            EnemyHealth enemy = hit.GetComponent<EnemyHealth>();
            if (enemy != null)
            {
                enemy.TakeDamage(damage);
            }
        }
    }

    // ================= DEBUG =================

    void OnDrawGizmosSelected()
    {
        if (castPoint == null) return;

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(castPoint.position, radius);
    }
}
