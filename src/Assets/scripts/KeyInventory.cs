/*
 * Counts the player's keys and keeps the count in PlayerPrefs under keySaveName. Start loads the
 * saved count. AddKey and UseKey each change the count, save it and refresh the key UI.
 */
using UnityEngine;
using TMPro;

public class KeyInventory : MonoBehaviour
{
    [Header("Save Settings")]
    public string keySaveName = "PLAYER_KEYS_TEST";

    [Header("Key Data")]
    public int currentKeys;

    [Header("UI")]
    public GameObject keyUI;
    public TextMeshProUGUI keyText;

    void Start()
    {
        LoadKeys();
        UpdateUI();
    }

    // 🔑 Tambah key
    public void AddKey(int amount)
    {
        currentKeys += amount;

        // After adding, the count is never below 1. For example, 0 keys plus AddKey(0) or a
        // negative amount gives 1.
        if (currentKeys < 1)
            currentKeys = 1;

        SaveKeys();
        UpdateUI();

        Debug.Log("Key Added. Total Keys: " + currentKeys);
    }

    // 🔓 Pakai key (default 1)
    public bool UseKey(int amount = 1)
    {
        // No partial use: with 1 key, UseKey(2) returns false and the count stays at 1.
        if (currentKeys >= amount)
        {
            currentKeys -= amount;
            
            SaveKeys();
            UpdateUI();
            Debug.Log("Key Used. Remaining Keys: " + currentKeys);
            return true;
        }

        Debug.Log("No Key Available!");
        return false;
    }

    void SaveKeys()
    {
        PlayerPrefs.SetInt(keySaveName, currentKeys);
        PlayerPrefs.Save();
    }

    void LoadKeys()
    {
        currentKeys = PlayerPrefs.GetInt(keySaveName, 0);
    }

    void UpdateUI()
    {
        // The key UI is hidden at zero or below and shows the number otherwise.
        if (currentKeys <= 0)
        {
            keyUI.SetActive(false);
            return;
        }

        keyUI.SetActive(true);
        keyText.text = $"{currentKeys}";
    }

    public void ResetKeys()
    {
        // The deleted key reads as 0 on the next LoadKeys. No PlayerPrefs.Save follows this
        // deletion.
        PlayerPrefs.DeleteKey(keySaveName);
        currentKeys = 0;
        UpdateUI();
    }
}
