/*
 * Shows a prompt while the Player is inside the trigger. The text is noReasonMessage until some
 * other object calls OnTheTriggerMachine, and useMessage after that. Pressing E then runs
 * UseMachine once: it saves a used flag to PlayerPrefs, invokes OnUseEvent and hides the text. The
 * used flag is loaded at Start, so the machine stays used across sessions.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class TriggerUseMachine : MonoBehaviour
{
    [Header("UI")]
    public TMP_Text infoText;

    [Header("Messages")]
    public string useMessage = "Press E to use Ladder";
    public string noReasonMessage = "I don't have reason to use it";

    [Header("Save Key")]
    public string playerPrefsKey = "MachineUsed"; // simpan progress

    [Header("Events")]
    public UnityEvent OnUseEvent;

    private bool playerInside = false;
    private bool canUse = false;
    private bool used = false;

    void Start()
    {
        infoText.gameObject.SetActive(false);

        // Kalau sudah pernah dipakai, langsung set used = true
        used = PlayerPrefs.GetInt(playerPrefsKey, 0) == 1;
    }

    void Update()
    {
        if (!playerInside) return;

        if (canUse)
        {
            infoText.text = useMessage;

            if (Input.GetKeyDown(KeyCode.E) && !used)
            {
                UseMachine();
            }
        }
        else
        {
            infoText.text = noReasonMessage;
        }
    }

    // ---- ini akan dipanggil dari Collider lain ----
    public void OnTheTriggerMachine()
    {
        // canUse is not saved and is never set back to false, so after a reload it needs this call
        // again.
        canUse = true;
        Debug.Log("Machine Activated!");
    }

    // ---- function ketika E ditekan ----
    void UseMachine()
    {
        used = true;
        PlayerPrefs.SetInt(playerPrefsKey, 1); // SIMPAN PERMANEN
        PlayerPrefs.Save();

        OnUseEvent.Invoke();  // Semua yang hubung ke event ini langsung terpanggil
        Debug.Log("Machine Used!");

        // Re-entering the trigger shows the text again with useMessage, but once used is true, E
        // no longer does anything.
        infoText.gameObject.SetActive(false);
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInside = true;
            infoText.gameObject.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInside = false;
            infoText.gameObject.SetActive(false);
        }
    }
}
