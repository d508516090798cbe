/*
 * Stores health as half-heart points, two per heart, with the maximum set by the "Hearth"
 * PlayerPrefs level (0, 1 or 2 gives 6, 8 or 10). It rebuilds and repaints a row of heart images
 * when the maximum or health changes. At zero it disables the listed player scripts and slows
 * time, then after a real-time delay it freezes time and shows the game-over UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerHealth : MonoBehaviour
{
    [Header("Health Settings")]
    public int maxHealth;
    public int currentHealth;

    [Header("UI Settings")]
    public Transform heartsParent;
    public GameObject heartPrefab;
    public Sprite fullHeart;
    public Sprite halfHeart;
    public Sprite emptyHeart;

    [Header("Game Over Settings")]
    public GameObject gameOverUI;
    public GameObject gameplayCanvas;

    public Animator playerAnimator;
    public string deathTrigger = "Death";
    public float slowMotionScale = 0.3f;
    public float gameOverDelay = 3f;

    [Header("Player Scripts To Disable")]
    public MonoBehaviour PlayerController2_5D;
    public MonoBehaviour PlayerCombat;
    public MonoBehaviour Sword_Drawn;

    private List<Image> hearts = new List<Image>();
    private bool isDead = false;
    private int lastHearthLevel = -1;

    void Start()
    {
        ApplyHeartUpgrade(force: true);
        // Fills health even when the upgrade left maxHealth unchanged, because ApplyHeartUpgrade
        // only refills on a change.
        currentHealth = maxHealth;

        InitializeHearts();
        UpdateHeartsUI();

        if (gameOverUI != null)
            gameOverUI.SetActive(false);
    }

    void Update()
    {
        // Allows instant updates if the value changes while playing
        ApplyHeartUpgrade(force: false);
    }

    // ================= HEART UPGRADE =================

    void ApplyHeartUpgrade(bool force)
    {
        // Polled every frame; only a changed level does work, and any change refills health to the
        // new maximum.
        int level = PlayerPrefs.GetInt("Hearth", 0);
        level = Mathf.Clamp(level, 0, 2);

        if (!force && level == lastHearthLevel)
            return;

        lastHearthLevel = level;

        // For example, level 1 gives (3 + 1) * 2 = 8 points, drawn as 4 hearts.
        int newMaxHealth = (3 + level) * 2;

        if (newMaxHealth != maxHealth)
        {
            maxHealth = newMaxHealth;
            currentHealth = maxHealth;

            InitializeHearts();
            UpdateHeartsUI();
        }
    }

    // ================= UI =================

    void InitializeHearts()
    {
        if (heartsParent == null || heartPrefab == null)
        {
            Debug.LogError("Hearts UI NOT Assigned!");
            return;
        }

        // Destroy takes effect at the end of the frame, but the list is cleared now, so only the
        // new images get painted.
        foreach (Transform child in heartsParent)
            Destroy(child.gameObject);

        hearts.Clear();

        // Rounds up so an odd maximum still gets a heart for its last point; 7 gives 4.
        int totalHearts = Mathf.CeilToInt(maxHealth / 2f);

        for (int i = 0; i < totalHearts; i++)
        {
            GameObject newHeart = Instantiate(heartPrefab, heartsParent);
            hearts.Add(newHeart.GetComponent<Image>());
        }
    }

    void UpdateHeartsUI()
    {
        for (int i = 0; i < hearts.Count; i++)
        {
            // With 5 points, hearts 0 and 1 are full (5 >= 2, 5 >= 4), heart 2 is half (5 == 5),
            // and the rest are empty.
            if (currentHealth >= (i + 1) * 2)
                hearts[i].sprite = fullHeart;
            else if (currentHealth == (i * 2 + 1))
                hearts[i].sprite = halfHeart;
            else
                hearts[i].sprite = emptyHeart;
        }
    }

    // ================= PUBLIC API =================

    public void DecreaseHealth(int damage)
    {
        if (isDead) return;

        currentHealth -= damage;
        // Clamped to 0..maxHealth; a negative damage value heals, up to the maximum.
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);

        UpdateHeartsUI();

        if (currentHealth <= 0)
            GameOver();
    }

    public void IncreaseHealth(int heal)
    {
        if (isDead) return;

        currentHealth += heal;
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);
        UpdateHeartsUI();
    }

    // ================= GAME OVER =================

    void GameOver()
    {
        if (isDead) return;
        isDead = true;

        if (PlayerController2_5D != null)
            PlayerController2_5D.enabled = false;

        if (PlayerCombat != null)
            PlayerCombat.enabled = false;

        if (Sword_Drawn != null)
            Sword_Drawn.enabled = false;

        if (gameplayCanvas != null)
            gameplayCanvas.SetActive(false);

        if (playerAnimator != null)
            playerAnimator.SetTrigger(deathTrigger);

        // Scaling the physics step with timeScale (0.02 * 0.3 = 0.006) keeps 50 physics steps per
        // real second during slow motion.
        Time.timeScale = slowMotionScale;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        StartCoroutine(GameOverRoutine());
    }

    IEnumerator GameOverRoutine()
    {
        // A real-time wait is used because scaled time is slowed here; after it, time stops fully
        // behind the game-over UI.
        yield return new WaitForSecondsRealtime(gameOverDelay);

        Time.timeScale = 0f;

        if (gameOverUI != null)
            gameOverUI.SetActive(true);
    }

    /// <summary>
    /// Restores both values that GameOver changed; GameOverRoutine leaves timeScale at 0 until this
    /// is called.
    /// </summary>
    public void ResetTimeToNormal()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
    }
}
