/*
 * Shows a paused upgrade panel with two counters, sword and heart, stored in PlayerPrefs and
 * capped at maxLevel. OpenUpgradeUI refreshes the labels, freezes time and rewires both buttons.
 * Picking an upgrade raises that counter by one, saves it and calls CloseUpgradeUI, which restores
 * normal time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeManager : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject upgradeUI;
    public Button swordButton;
    public Button heartButton;
    public TMP_Text swordText;
    public TMP_Text heartText;

    [Header("PlayerPrefs Keys")]
    public string swordPrefKey = "SwordDamage";
    public string heartPrefKey = "Hearth";

    [Header("Max Upgrade Level")]
    public int maxLevel = 2;

    void Start()
    {
        if (upgradeUI != null)
        {
            upgradeUI.SetActive(false);
        }
    }

    // -------------------- OPEN / CLOSE --------------------
    public void OpenUpgradeUI()
    {
        UpdateUI();
        upgradeUI.SetActive(true);
        // A timeScale of 0 pauses time-scaled gameplay until CloseUpgradeUI sets it back to 1.
        Time.timeScale = 0f;

        // Remove previous listeners
        swordButton.onClick.RemoveAllListeners();
        heartButton.onClick.RemoveAllListeners();

        // Add button listeners
        swordButton.onClick.AddListener(() => Upgrade("Sword"));
        heartButton.onClick.AddListener(() => Upgrade("Heart"));
    }

    public void CloseUpgradeUI()
    {
        upgradeUI.SetActive(false);
        Time.timeScale = 1f;
    }

    // -------------------- UI UPDATE --------------------
    void UpdateUI()
    {
        int sword = PlayerPrefs.GetInt(swordPrefKey, 0);
        int heart = PlayerPrefs.GetInt(heartPrefKey, 0);

        swordText.text = $"Sword Upgrade: {sword}/{maxLevel}";
        heartText.text = $"Heart Upgrade: {heart}/{maxLevel}";

        // Example: with sword at 2 and maxLevel 2, the label reads "Sword Upgrade: 2/2" and the
        // button is disabled.
        swordButton.interactable = sword < maxLevel;
        heartButton.interactable = heart < maxLevel;
    }

    // -------------------- LOGIKA UPGRADE --------------------
    void Upgrade(string type)
    {
        if (type == "Sword")
        {
            int sword = PlayerPrefs.GetInt(swordPrefKey, 0);
            // The cap is checked again here, so the stored value never goes past maxLevel.
            if (sword < maxLevel)
                PlayerPrefs.SetInt(swordPrefKey, sword + 1);
        }
        else if (type == "Heart")
        {
            int heart = PlayerPrefs.GetInt(heartPrefKey, 0);
            if (heart < maxLevel)
                PlayerPrefs.SetInt(heartPrefKey, heart + 1);
        }

        PlayerPrefs.Save();
        // The panel closes after any choice, even one that raised nothing.
        CloseUpgradeUI();
    }
}
