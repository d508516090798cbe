/*
 * A projectile that stays idle after Init until ThrowTowards gives it a fixed direction. It then
 * flies straight at speed and destroys itself on its first trigger contact, whatever that contact
 * is. A hit on a collider tagged Player first damages that player and calls knockback on the
 * target passed to Init.
 */
using UnityEngine;

public class BallDamage : MonoBehaviour
{
    public float speed = 8f;
    public int damage = 15;
    public float destroyAfter = 6f;

    Transform player;
    PlayerDamageKnockback playerKnockback;

    Vector3 direction;
    bool thrown;

    public void Init(Transform target)
    {
        player = target;
        playerKnockback = player.GetComponent<PlayerDamageKnockback>();
        thrown = false;
        // The lifetime timer starts at Init, not at the throw, so time spent held before throwing
        // counts toward destroyAfter.
        Destroy(gameObject, destroyAfter);
    }

    public void ThrowTowards(Vector3 targetPos)
    {
        direction = (targetPos - transform.position).normalized;
        thrown = true;
    }

    void Update()
    {
        if (!thrown)
            return;

        transform.position += direction * speed * Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!thrown)
            return;

        if (other.CompareTag("Player"))
        {
            PlayerHealth ph = other.GetComponent<PlayerHealth>();
            if (ph)
                ph.DecreaseHealth(damage);

            playerKnockback?.PlayerTakeDamage();

            Destroy(gameObject);
        }
        else if (other.CompareTag("Sword"))
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
