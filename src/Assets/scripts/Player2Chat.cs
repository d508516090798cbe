/*
 * Runs a one-time NPC chat. When the player enters the trigger, it disables the movement, combat
 * and sword scripts, shows the chat canvas and sends startMessage to the NPC. EndChat restores the
 * controls, hides the canvas, saves chatKey and removes this component. Start removes the
 * component on later loads if that key is already set. ButtonEND only activates the assigned
 * Button object.
 */
using UnityEngine;
using player2_sdk;

public class Player2Chat : MonoBehaviour
{
    [Header("Player Scripts To Disable")]
    public PlayerController2_5D playerController;
    public PlayerCombat playerCombat;
    public Sword_Drawn swordDrawn;

    [Header("Chat UI")]
    public CanvasGroup chatCanvas;
    public Player2Npc player2Npc;
    public GameObject Button;

    [Header("Start Message")]
    [TextArea]
    public string startMessage = "Hello Player...";

    [Header("PlayerPrefs Key")]
    public string chatKey = "PLAYER2_CHAT_DONE";

    bool chatStarted;

    void Start()
    {
        // 🔥 CHATTING DONE → AUTO DESTROY
        if (PlayerPrefs.GetInt(chatKey, 0) == 1)
        {
            // Destroy removes only this component, not the GameObject, and takes effect after the
            // frame, so the rest of Start still runs.
            Destroy(this);
        }

        if (chatCanvas != null)
        {
            chatCanvas.alpha = 0f;
            chatCanvas.interactable = false;
            chatCanvas.blocksRaycasts = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Chat already started / done → ignore
        if (chatStarted)
            return;

        // 🔥 extra safety
        if (PlayerPrefs.GetInt(chatKey, 0) == 1)
            return;

        if (other.CompareTag("Player"))
        {
            StartChat();
        }
    }

    void StartChat()
    {
        chatStarted = true;

        // 🔒 DISABLE PLAYER CONTROLS
        if (playerController) playerController.enabled = false;

         // 🔥 FORCE IDLE ANIMATION
        if (playerController) playerController.animator.SetFloat("MoveSpeed", 0f);
        if (playerCombat) playerCombat.enabled = false;
        if (swordDrawn) swordDrawn.enabled = false;

        // 💬 SHOW UI
        if (chatCanvas != null)
        {
            chatCanvas.alpha = 1f;
            chatCanvas.interactable = true;
            chatCanvas.blocksRaycasts = true;
        }

        Debug.Log("CHAT START: " + startMessage);
        player2Npc.SendMessageToNpc(startMessage);
    }

    public void ButtonEND()
    {
        Button.SetActive(true);
    }
    public void EndChat()
    {
        // Without a started chat there is nothing to restore, so a stray call does not save
        // completion.
        if (!chatStarted)
            return;

        // Hide chat UI
        if (chatCanvas != null)
        {
            chatCanvas.alpha = 0f;
            chatCanvas.interactable = false;
            chatCanvas.blocksRaycasts = false;
        }

        // Enable player controls
        if (playerController) playerController.enabled = true;
        if (playerCombat) playerCombat.enabled = true;
        if (swordDrawn) swordDrawn.enabled = true;

        // 🔥 SAVE: CHAT COMPLETED
        PlayerPrefs.SetInt(chatKey, 1);
        PlayerPrefs.Save();

        Debug.Log("CHAT ENDED");

        // 🔥 REMOVE SCRIPT (ONLY SCRIPT)
        Destroy(this);
    }
}
