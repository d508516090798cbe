/*
 * Trigger volume that deals a fixed damage, 1000 by default, to any collider tagged Player whose
 * object has a PlayerHealth.
 */
using UnityEngine;

public class Lava : MonoBehaviour
{
    public int damage = 1000;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerHealth health = other.GetComponent<PlayerHealth>();

            if (health != null)
            {
                health.DecreaseHealth(damage);
            }
        }
    }
}
