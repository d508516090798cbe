/*
 * Opens a gate that needs keys. Each frame DetectPlayer checks a sphere for the player, takes the
 * KeyInventory from the first hit and shows either the interact prompt or the need-key prompt. On
 * PC, pressing E calls TryOpenGate. On mobile, entering the sphere calls
 * MobileControlManager.SwordHandChange and wires the hand button to TryOpenGate, and ResetMobileUI
 * undoes both. A successful open spends the keys, saves an open flag in PlayerPrefs and lets
 * MoveGate ease the gate to openY. LoadGateState restores an already opened gate at Start.
 */
using UnityEngine;

public class Gate : MonoBehaviour
{
    [Header("Gate Movement")]
    public Transform gate;           // Gate GameObject
    public float closedY;            // Initial Y position (closed)
    public float openY;              // Target Y position (open)
    public float openSpeed = 2f;
    public float detectRadius = 1.5f;

    [Header("Interaction Area")]
    public Transform detectOrigin;   // object to detect
    public LayerMask playerLayer;    // player layer
    public GameObject interactText;
    public GameObject needKeyText;

    [Header("Key Settings")]
    public int keyRequired = 1;

    [Header("Save Settings")]
    public string gateSaveKey = "GATE_OPEN_TEST";

    [Header("Lock Object")]
    public GameObject lockObject;    // object name "Lock"

    [Header("Sound")]
    public AudioSource audioSource;
    public AudioClip gateOpenSound;

    private bool playerInRange = false;
    private bool isOpening = false;
    private bool isOpen = false;

    /// <summary>
    /// This holds the inventory of the last collider that DetectPlayer found. It is not cleared
    /// when the player leaves the sphere.
    /// </summary>
    private KeyInventory keyInventory;

    private MobileControlManager mobileManager;
    private UnityEngine.UI.Button handButton;
    private bool listenerAdded = false;
    /// <summary>
    /// This is true while this gate has switched the mobile controls. It keeps SwordHandChange
    /// paired: one call on entry and one on exit or when the gate opens.
    /// </summary>
    private bool gateModeActive = false;

    void Start()
    {
        // If the gate was saved as open, this sets isOpen, so DetectPlayer returns early every
        // frame and the gate never tries to open again.
        LoadGateState();

        interactText.SetActive(false);
        needKeyText.SetActive(false);

        mobileManager = FindObjectOfType<MobileControlManager>();

        if (mobileManager != null && mobileManager.handButton != null)
        {
            // If no manager or hand button is found, handButton stays null and both listener
            // methods return without doing anything.
            handButton = mobileManager.handButton.GetComponent<UnityEngine.UI.Button>();
        }
    }

    void Update()
    {
        // DetectPlayer runs first so that playerInRange and keyInventory describe this frame
        // before the E key is checked.
        DetectPlayer();

        // PC only
        if (!IsMobile() && playerInRange && !isOpen)
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                TryOpenGate();
            }
        }

        if (isOpening)
            MoveGate();
    }

    void DetectPlayer()
    {
        if (isOpen)
        {
            ResetMobileUI();
            interactText.SetActive(false);
            needKeyText.SetActive(false);
            return;
        }

        // playerInRange is cleared every frame and set again only when the sphere still hits
        // something on playerLayer.
        playerInRange = false;

        Collider[] cols = Physics.OverlapSphere(
            detectOrigin.position,
            detectRadius,
            playerLayer
        );

        if (cols.Length > 0)
        {
            playerInRange = true;

            // Only the first collider in the overlap is used. If it has no KeyInventory,
            // keyInventory becomes null, the prompts keep their previous state and TryOpenGate
            // returns early.
            keyInventory = cols[0].GetComponent<KeyInventory>();

            if (keyInventory != null)
            {
                if (keyInventory.currentKeys >= keyRequired)
                {
                    // The text prompts are shown only on PC. On mobile the hand button stands in
                    // for the prompt.
                    interactText.SetActive(!IsMobile());
                    needKeyText.SetActive(false);
                }
                else
                {
                    interactText.SetActive(false);
                    needKeyText.SetActive(!IsMobile());
                }
            }

            if (IsMobile() && !gateModeActive)
            {
                gateModeActive = true;

                mobileManager.SwordHandChange();

                AddHandListener();
            }
        }
        else
        {
            interactText.SetActive(false);
            needKeyText.SetActive(false);

            // The mobile controls are restored only if this gate switched them, so leaving the
            // area of a gate you never entered does nothing.
            if (IsMobile() && gateModeActive)
            {
                ResetMobileUI();
            }
        }
    }

    void AddHandListener()
    {
        if (handButton == null) return;
        // listenerAdded stops TryOpenGate from being registered twice, which would call it twice
        // per click.
        if (listenerAdded) return;

        handButton.onClick.AddListener(TryOpenGate);

        listenerAdded = true;
    }

    void RemoveHandListener()
    {
        if (handButton == null) return;
        if (!listenerAdded) return;

        handButton.onClick.RemoveListener(TryOpenGate);

        listenerAdded = false;
    }

    public void TryOpenGate()
    {
        // This guard makes a second E press or click ignored once the gate has started opening.
        if (isOpen || isOpening) return;
        if (keyInventory == null) return;

        // UseKey removes keys only when enough are held. The open flag is saved right away, so a
        // reload during the animation restores the gate fully open.
        if (keyInventory.UseKey(keyRequired))
        {
            isOpening = true;

            interactText.SetActive(false);
            needKeyText.SetActive(false);

            if (lockObject != null)
                lockObject.SetActive(false);

            if (audioSource != null && gateOpenSound != null)
                audioSource.PlayOneShot(gateOpenSound);

            SaveGateState();
        }
        else
        {
            Debug.Log("Gate: Key required!");
        }
    }

    void MoveGate()
    {
        // Lerp with t = deltaTime × openSpeed closes a fixed share of the remaining gap each
        // frame. At 60 fps with openSpeed 2, t is about 0.033, so a 3-unit gap shrinks below 0.01
        // after about 168 frames (about 2.8 s). If t reaches 1, Lerp clamps it and the gate snaps
        // open in one frame.
        float newY = Mathf.Lerp(
            gate.localPosition.y,
            openY,
            Time.deltaTime * openSpeed
        );

        gate.localPosition = new Vector3(
            gate.localPosition.x,
            newY,
            gate.localPosition.z
        );

        // The easing only approaches openY and never lands on it, so the gate is snapped to openY
        // once it is within 0.01.
        if (Mathf.Abs(gate.localPosition.y - openY) < 0.01f)
        {
            gate.localPosition = new Vector3(
                gate.localPosition.x,
                openY,
                gate.localPosition.z
            );

            isOpening = false;
            isOpen = true;

            ResetMobileUI();
        }
    }

    void ResetMobileUI()
    {
        // On PC gateModeActive is never set, so there is nothing to undo.
        if (!IsMobile()) return;

        if (gateModeActive)
        {
            gateModeActive = false;

            RemoveHandListener();

            mobileManager.SwordHandChange();
        }
    }

    bool IsMobile()
    {
        if (mobileManager == null)
            return false;

        return mobileManager.isMobileControls;
    }

    void SaveGateState()
    {
        // Only the open state is ever written. No code here stores 0 to close the gate again.
        PlayerPrefs.SetInt(gateSaveKey, 1);
        PlayerPrefs.Save();
    }

    void LoadGateState()
    {
        // A missing key reads as 0, which means closed.
        if (PlayerPrefs.GetInt(gateSaveKey, 0) == 1)
        {
            isOpen = true;

            gate.localPosition = new Vector3(
                gate.localPosition.x,
                openY,
                gate.localPosition.z
            );

            if (lockObject != null)
                lockObject.SetActive(false);

            interactText.SetActive(false);
            needKeyText.SetActive(false);
        }
    }
}
