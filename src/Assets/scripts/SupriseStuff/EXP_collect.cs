/*
 * Pickup that grants xpValue when a collider tagged playerTag enters its trigger, then destroys
 * itself.
 */
using UnityEngine;

public class EXP_collect : MonoBehaviour
{
    [Header("XP Settings")]
    public int xpValue = 50;

    [Header("Player Detection")]
    public string playerTag = "Player";

    private void OnTriggerEnter(Collider other)
    {
        // Compare tag directly (faster and simpler)
        if (other.CompareTag(playerTag))
        {
            // Prefers an XP component on the entering collider and falls back to XP.Instance; if
            // neither exists, the pickup is still destroyed.
            XP xp = other.GetComponent<XP>();

            if (xp != null)
            {
                xp.AddXP(xpValue);
            }
            else if (XP.Instance != null)
            {
                XP.Instance.AddXP(xpValue);
            }

            Destroy(gameObject);
        }
    }
}
