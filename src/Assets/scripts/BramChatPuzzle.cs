/*
 * Runs two sphere casts against the player layer every frame. The chat cast shows an interact
 * prompt and opens a conversation canvas on the key press. The gate cast opens the gate on the
 * same key. Gate state is persisted under gateSaveKey: Start restores an open gate by placing it
 * at openY directly, while OpenGate saves the flag and animates the gate with a coroutine. The
 * message sent to the NPC when a conversation starts depends on whether the gate is already open.
 * EndConversation is public so a UI control can close the canvas.
 */
using System.Collections;
using UnityEngine;
using player2_sdk;

public class BramChatPuzzle : MonoBehaviour
{
    [Header("----- GATE SETTINGS -----")]
    public Transform gate;
    public float closeY;
    public float openY = 5f;
    public float gateMoveSpeed = 2f;

    /// <summary>
    /// A distinct key per instance lets several gates keep separate saved states.
    /// </summary>
    [Tooltip("PlayerPrefs save key (changeable)")]
    public string gateSaveKey = "BRAM_GATE_OPEN";

    bool isGateOpen;
    /// <summary>
    /// Handle to the running MoveGate coroutine, so a new open request can stop the old one first.
    /// </summary>
    Coroutine gateRoutine;

    [Header("----- CONVERSATION SETTINGS -----")]
    public Transform chatRayOrigin;
    public LayerMask playerLayer;
    public GameObject interactText;
    public CanvasGroup conversationCanvas;
    public Player2Npc player2Npc;

    public float sphereRadius = 0.5f;
    public float rayDistance = 2f;
    public KeyCode interactKey = KeyCode.E;

    bool playerInChatRange;

    [Header("----- GATE INTERACT SETTINGS -----")]
    public Transform gateRayOrigin;   // Gate ke paas ek empty ray origin

    void Start()
    {
        // 🔥 LOAD FROM PLAYERPREFS
        isGateOpen = PlayerPrefs.GetInt(gateSaveKey, 0) == 1;

        // Only the open state is applied here; with the flag unset the gate keeps its scene
        // position.
        if (isGateOpen)
        {
            Vector3 pos = gate.position;
            pos.y = openY;
            gate.position = pos;
        }

        // Alpha, interactable and blocksRaycasts are set together so the canvas is both invisible
        // and click-through until a conversation starts.
        interactText.SetActive(false);
        conversationCanvas.alpha = 0f;
        conversationCanvas.interactable = false;
        conversationCanvas.blocksRaycasts = false;
    }

    void Update()
    {
        HandleConversationRay();
        HandleGateRay();
    }

    // ---------------------------------------------------
    // CONVERSATION RAY
    // ---------------------------------------------------
    void HandleConversationRay()
    {
        RaycastHit hit;

        // Sweeps a sphere of sphereRadius along the origin's forward axis up to rayDistance,
        // hitting only playerLayer, so the prompt shows while the player is inside that swept
        // volume.
        if (Physics.SphereCast(
            chatRayOrigin.position,
            sphereRadius,
            chatRayOrigin.forward,
            out hit,
            rayDistance,
            playerLayer
        ))
        {
            interactText.SetActive(true);

            // GetKeyDown is true only on the press frame, so holding the key does not resend the
            // opening message every frame.
            if (Input.GetKeyDown(interactKey))
            {
                StartConversation();
            }
        }
        else
        {
            interactText.SetActive(false);
        }
    }

    void StartConversation()
    {
        conversationCanvas.alpha = 1f;
        conversationCanvas.interactable = true;
        conversationCanvas.blocksRaycasts = true;

        interactText.SetActive(false);

        // 🔥 DYNAMIC CLUE

        if (!isGateOpen)
        {
            player2Npc.SendMessageToNpc(
                "Say somthing like this starting chat -Hey you are Kaal friend of Tara right ?"
            );
        }
        else
        {
            player2Npc.SendMessageToNpc(
                  "You already open the gate so use this chat - Hey you meet Tara again ?"
            );
        }
    }


    public void EndConversation()
    {
        conversationCanvas.alpha = 0f;
        conversationCanvas.interactable = false;
        conversationCanvas.blocksRaycasts = false;
    }

    // ---------------------------------------------------
    // GATE RAY (PRESS E TO OPEN)
    // ---------------------------------------------------
    void HandleGateRay()
    {
        // Once the gate is open the gate cast is skipped, so the key no longer reaches OpenGate
        // from here.
        if (isGateOpen)
            return;

        RaycastHit hit;

        if (Physics.SphereCast(
            gateRayOrigin.position,
            sphereRadius,
            gateRayOrigin.forward,
            out hit,
            rayDistance,
            playerLayer
        ))
        {
                if (Input.GetKeyDown(interactKey))
            {
                Debug.Log("Gate interaction detected. Opening gate...");
                OpenGate();
            }
        }
    }

    public void OpenGate()
    {
        // Repeat calls from this ray or from another caller neither resave nor restart the motion.
        if (isGateOpen)
            return;

        isGateOpen = true;

        // 🔥 SAVE
        PlayerPrefs.SetInt(gateSaveKey, 1);
        PlayerPrefs.Save();

        if (gateRoutine != null)
            StopCoroutine(gateRoutine);

        gateRoutine = StartCoroutine(MoveGate(openY));
    }

    IEnumerator MoveGate(float targetY)
    {
        // The loop ends once the gate is within 0.01 of the target, so the gate is left within
        // that distance of it.
        while (Mathf.Abs(gate.position.y - targetY) > 0.01f)
        {
            Vector3 pos = gate.position;
            pos.y = Mathf.Lerp(pos.y, targetY, Time.deltaTime * gateMoveSpeed);
            gate.position = pos;
            yield return null;
        }
    }

    /// <summary>
    /// Editor gizmo marks the end sphere of each cast, at origin + forward × rayDistance, to help
    /// tune the ranges.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        if (chatRayOrigin != null)
        {
            Gizmos.DrawWireSphere(
                chatRayOrigin.position + chatRayOrigin.forward * rayDistance,
                sphereRadius
            );
        }

        if (gateRayOrigin != null)
        {
            Gizmos.DrawWireSphere(
                gateRayOrigin.position + gateRayOrigin.forward * rayDistance,
                sphereRadius
            );
        }
    }
}
