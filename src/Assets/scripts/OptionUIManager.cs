/*
 * Shows option labels by activating each text's parent object. A selection reports its index to
 * OptionDispatcher, and then all options are hidden.
 */
using UnityEngine;
using TMPro;

public class OptionUIManager : MonoBehaviour
{
    public static OptionUIManager Instance;

    public TextMeshProUGUI[] optionTexts;

    void Awake()
    {
        Instance = this;
    }

    public void Display(string[] options)
    {
        for (int i = 0; i < optionTexts.Length; i++)
        {
            // Reads one option per text slot, so the options array needs at least
            // optionTexts.Length entries.
            optionTexts[i].text = options[i];
            optionTexts[i].transform.parent.gameObject.SetActive(true);
        }
    }

    public void SelectOption(int index)
    {
        // 🔥 ONLY TELL DISPATCHER WHICH OPTION
        OptionDispatcher.Instance.OnOptionChosen(index);
        // Runs after the dispatch, so every option button hides once any choice is made.
        Hide();
    }

    void Hide()
    {
        foreach (var txt in optionTexts)
            txt.transform.parent.gameObject.SetActive(false);
    }
}
