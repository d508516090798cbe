/*
 * Chooses between two menu layouts at scene start from saved flags, and enables level buttons up
 * to the highest unlocked level. Start runs ApplyMenuState before UpdateLevelButtons, so on a
 * first run the unlock key is seeded with 1 before the buttons read it. CreateNewSave marks the
 * game as started and resets unlocks to 1. StartNewGame erases every PlayerPrefs entry and reloads
 * the scene, so the next Start sees a first run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameLevelManager : MonoBehaviour
{
    [Header("Bundles")]
    public GameObject bundle1UI;
    public GameObject bundle2UI;

    [Header("Cameras")]
    public GameObject camera1;
    public GameObject camera2;

    [Header("Level Buttons")]
    public Button[] levelButtons;


    /// <summary>
    /// Whether this key exists, not its value, decides first run versus returning player.
    /// </summary>
    private const string SAVE_KEY = "GAME_STARTED";
    /// <summary>
    /// Same key string LevelUnlocker raises; it holds how many levels are playable.
    /// </summary>
    private const string LEVEL_KEY = "UNLOCKED_LEVEL";


    void Start()
    {
        ApplyMenuState();
        UpdateLevelButtons();
    }


    void ApplyMenuState()
    {
        if (!PlayerPrefs.HasKey(SAVE_KEY))
        {
            // FIRST TIME
            bundle1UI.SetActive(true);
            bundle2UI.SetActive(false);

            camera1.SetActive(true);
            camera2.SetActive(false);

            // Initialize unlock system
            if (!PlayerPrefs.HasKey(LEVEL_KEY))
                PlayerPrefs.SetInt(LEVEL_KEY, 1);
        }
        else
        {
            // RETURNING PLAYER
            bundle1UI.SetActive(false);
            bundle2UI.SetActive(true);

            camera1.SetActive(false);
            camera2.SetActive(true);
        }
    }


    void UpdateLevelButtons()
    {
        int unlockedLevel = PlayerPrefs.GetInt(LEVEL_KEY, 1);

        for (int i = 0; i < levelButtons.Length; i++)
        {
            // Button i is enabled when i < unlocked level, so a saved value of 3 enables indexes
            // 0, 1 and 2.
            levelButtons[i].interactable = (i < unlockedLevel);
        }
    }


    // ===========================================================
    // BUTTON METHODS
    // ===========================================================

    // PLAY button in start menu
    public void CreateNewSave()
    {
        PlayerPrefs.SetInt(SAVE_KEY, 1);
        PlayerPrefs.SetInt(LEVEL_KEY, 1);
        PlayerPrefs.Save();
    }

    // NEW GAME button (RESET EVERYTHING)
    public void StartNewGame()
    {
        PlayerPrefs.DeleteAll();   // delete save + unlocks
        SceneManager.LoadScene(
            SceneManager.GetActiveScene().buildIndex
        );
    }
}
