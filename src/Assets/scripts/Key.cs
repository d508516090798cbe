/*
 * Adds keyAmount keys to a KeyInventory on the player when a collider with playerTag enters the
 * trigger, plays the pickup sound and destroys the key object 0.1 s later.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
    [Header("Key Settings")]
    public int keyAmount = 1;

    [Header("Player Detection")]
    public string playerTag = "Player";

    [Header("Sound")]
    public AudioSource audioSource;
    public AudioClip pickupSound;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(playerTag))
        {
            // A tagged collider that has no KeyInventory leaves the key in place and unused.
            KeyInventory inventory = other.GetComponent<KeyInventory>();

            if (inventory != null)
            {
                inventory.AddKey(keyAmount);

                
                
                if (audioSource != null && pickupSound != null)
                {
                    audioSource.PlayOneShot(pickupSound);
                }

                
                Destroy(gameObject, 0.1f); 
            }
        }
    }
}
