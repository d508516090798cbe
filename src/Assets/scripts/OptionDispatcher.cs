/*
 * Remembers which NPC and which option list are currently shown and passes the list to
 * OptionUIManager for display. When an option is chosen, its text goes to that NPC through
 * OptionNpcRouter.
 */
using UnityEngine;
using player2_sdk;

public class OptionDispatcher : MonoBehaviour
{
    public static OptionDispatcher Instance;

    string currentNpcId;
    string[] currentOptions;

    void Awake()
    {
        Instance = this;
    }

    public void ShowOptions(string npcId, params string[] options)
    {
        currentNpcId = npcId;
        currentOptions = options; // 🔥 SAVE OPTIONS

        OptionUIManager.Instance.Display(options);
    }

    public void OnOptionChosen(int index)
    {
        // Out-of-range indexes are ignored, so an extra button sends nothing.
        if (index < 0 || index >= currentOptions.Length)
            return;

        string selectedText = currentOptions[index];
        OptionNpcRouter.Instance.SendToNpc(currentNpcId, selectedText);
    }
}
