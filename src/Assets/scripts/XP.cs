/*
 * Keeps the player's XP and level as a singleton that survives scene loads and is saved in
 * PlayerPrefs. AddXP and MinusXP change the total, show the XP panel for uiHideDelay seconds,
 * update the bar and save. AddXP also shows a floating "+N XP" text and levels up against
 * cumulative totals from GetRequiredXP, opening the upgrade panel for new levels up to 5. The
 * first run, with no saved XP, starts from ResetProgress.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class XP : MonoBehaviour
{
    public static XP Instance;

    [Header("XP Settings")]
    public int defaultXP = 11;
    public int currentXP = 0;

    [Header("Level Settings")]
    public int currentLevel = 1;
    public int maxLevel = 25;

    [Header("UI")]
    public GameObject xpUI;
    public Slider xpSlider;
    public TMP_Text levelText;
    public TMP_Text xpProgressText;
    public float uiHideDelay = 4f;

    public UpgradeManager upgradeManager;

    [Header("Floating XP Text")]
    public TMP_Text floatingXPText; // Text for +11 XP style
    public float floatingTextDuration = 3f;

    private const string XP_KEY = "PLAYER_XP";
    private const string LEVEL_KEY = "PLAYER_LEVEL";

    private Coroutine hideUICoroutine;
    private Coroutine floatingXPCoroutine;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // The first instance survives scene loads. Any later copy destroys itself before it
            // loads or changes data.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        

        LoadData();
        UpdateUI();
        xpUI.SetActive(false);

        // Hide floating XP text at start
        floatingXPText.gameObject.SetActive(false);
    }

    // -------------------- ADD XP --------------------
    public void AddXP(int amount)
    {
        currentXP += amount;

        ShowUI();
        ShowFloatingXP(amount);
        // The level check runs before UpdateUI so the bar measures progress inside the new level.
        CheckLevelUp();
        UpdateUI();
        SaveData();
    }

    // -------------------- MINUS XP --------------------
    public void MinusXP(int amount)
    {
        currentXP -= amount;
        // XP is floored at 0, but the level is never lowered, so the bar clamps to empty when XP
        // falls below the current level's total.
        if (currentXP < 0) currentXP = 0;

        ShowUI();
        UpdateUI();
        SaveData();
    }

    // -------------------- LEVEL SYSTEM --------------------
    void CheckLevelUp()
    {
        // A single gain can cross several levels. Level 1 with 11 XP plus AddXP(400) gives 411,
        // which passes 120 and 330, stops below 440 and ends at level 3.
        while (currentLevel < maxLevel)
        {
            int requiredXP = GetRequiredXP(currentLevel + 1);

            if (currentXP >= requiredXP)
            {
                currentLevel++;
                Debug.Log("LEVEL UP → " + currentLevel);

                // Open upgrade UI for levels 1–5
                if (currentLevel <= 5)
                {
                    upgradeManager.OpenUpgradeUI();
                }
            }
            else break;
        }
    }

    /// <summary>
    /// Returns the cumulative XP total needed to reach a level. Level 1 is defaultXP, levels 2–6
    /// come from the table, and above that each level adds (level − 3) × 150 to the previous total,
    /// found by recursion.
    /// </summary>
    public int GetRequiredXP(int level)
    {
        switch (level)
        {
            case 1: return defaultXP;
            case 2: return 120;
            case 3: return 330;
            case 4: return 440;
            case 5: return 850;
            case 6: return 1060;
            // Example: level 7 = 1060 + 4 × 150 = 1660, and level 8 = 1660 + 5 × 150 = 2410.
            default: return GetRequiredXP(level - 1) + (level - 3) * 150;
        }
    }

    // -------------------- PROGRESS BAR --------------------
    void UpdateUI()
    {
        if (currentLevel >= maxLevel)
        {
            xpSlider.value = 1f;
            levelText.text = "LEVEL " + currentLevel;
            xpProgressText.text = "MAX LEVEL";
            return;
        }

        int prevRequired = GetRequiredXP(currentLevel);
        int nextRequired = GetRequiredXP(currentLevel + 1);

        // The bar is the share of the gap between this level's total and the next one. Example:
        // level 2 with 225 XP gives (225 − 120) / (330 − 120) = 0.5.
        float progress = (float)(currentXP - prevRequired) / (nextRequired - prevRequired);

        xpSlider.value = Mathf.Clamp01(progress);
        levelText.text = "LEVEL " + currentLevel;
        xpProgressText.text = "XP : " + currentXP + " / " + nextRequired;
    }

    // -------------------- TEXT & UI --------------------
    void ShowUI()
    {
        xpUI.SetActive(true);
        // Restarting the coroutine keeps the panel visible for the full delay after the latest
        // change.
        if (hideUICoroutine != null) StopCoroutine(hideUICoroutine);
        hideUICoroutine = StartCoroutine(HideUIAfterDelay());
    }

    IEnumerator HideUIAfterDelay()
    {
        yield return new WaitForSeconds(uiHideDelay);
        xpUI.SetActive(false);
    }

    void ShowFloatingXP(int amount)
    {
        // Enable floating XP text
        floatingXPText.gameObject.SetActive(true);
        floatingXPText.text = "+" + amount + " XP";

        if (floatingXPCoroutine != null) StopCoroutine(floatingXPCoroutine);
        floatingXPCoroutine = StartCoroutine(HideFloatingXP());
    }

    IEnumerator HideFloatingXP()
    {
        yield return new WaitForSeconds(floatingTextDuration);
        floatingXPText.gameObject.SetActive(false);
    }

    // -------------------- SAVE/LOAD --------------------
    void SaveData()
    {
        PlayerPrefs.SetInt(XP_KEY, currentXP);
        PlayerPrefs.SetInt(LEVEL_KEY, currentLevel);
        PlayerPrefs.Save();
    }

    void LoadData()
    {
        // Only the XP key is checked. If it exists, the level is read as well, and a missing level
        // key reads as 0.
        if (PlayerPrefs.HasKey(XP_KEY))
        {
            currentXP = PlayerPrefs.GetInt(XP_KEY);
            currentLevel = PlayerPrefs.GetInt(LEVEL_KEY);
        }
        else ResetProgress();
    }

    // -------------------- RESET --------------------
    public void ResetProgress()
    {
        // Starting at defaultXP matches the level 1 total, so the bar begins empty.
        currentXP = defaultXP;
        currentLevel = 1;
        UpdateUI();
        SaveData();
    }
}
