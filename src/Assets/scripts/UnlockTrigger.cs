/*
 * Invokes onTriggerEnterEvent when a collider tagged Player enters, then deactivates this object
 * so it fires only once while inactive.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UnlockTrigger : MonoBehaviour
{   
    public UnityEvent onTriggerEnterEvent;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            onTriggerEnterEvent.Invoke();
            gameObject.SetActive(false);
        }
    }
}
