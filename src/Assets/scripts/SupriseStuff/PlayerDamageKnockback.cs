using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerDamageKnockback : MonoBehaviour
{
    [Header("Knockback")]
    public float knockbackForce = 4f;
    public float knockbackDuration = 0.2f;

    CharacterController controller;
    Coroutine knockbackRoutine;

    void Awake()
    {
        controller = GetComponent<CharacterController>();
    }

    // Called right after the player's health drops
    public void PlayerTakeDamage()
    {
        if (knockbackRoutine != null)
            StopCoroutine(knockbackRoutine);

        knockbackRoutine = StartCoroutine(Knockback());
    }

    System.Collections.IEnumerator Knockback()
    {
        float timer = 0f;

        // Push away from the way the player faces (2.5D flip is on scale Z)
        float direction = -Mathf.Sign(transform.localScale.z);
        Vector3 pushDirection = Vector3.right * direction;

        while (timer < knockbackDuration)
        {
            controller.Move(pushDirection * knockbackForce * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
    }
}
