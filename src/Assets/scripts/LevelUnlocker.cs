/*
 * Raises the saved unlock level and loads the scene for the chosen level. UNLOCKED_LEVEL is only
 * ever increased here, and GameLevelManager reads it to enable menu buttons. Levels 1 to 6 map to
 * build indexes 3 to 8, so level n loads scene n + 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelUnlocker : MonoBehaviour
{
    [Header("Set Current Level Number (1 to 6)")]
    public int currentLevelNumber;

    private const string LEVEL_KEY = "UNLOCKED_LEVEL";
    private void UnlockLevel(int levelToUnlock)
    {
        int unlockedLevel = PlayerPrefs.GetInt(LEVEL_KEY, 1);
        // Progress never goes down: finishing level 2 after reaching 5 leaves 5 saved.
        if (levelToUnlock > unlockedLevel)
        {
            PlayerPrefs.SetInt(LEVEL_KEY, levelToUnlock);
            PlayerPrefs.Save();
        }
    }
    private void TeleportToScene(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
    }
    // ---------------------------------------------------------
    // CURRENT LEVEL → NEXT LEVEL
    // ---------------------------------------------------------
    public void CompleteLevel()
    {
        // For example, currentLevelNumber 2 unlocks 3 and loads build index 5; level 6 gives 7,
        // which falls to the default and loads index 3.
        int nextLevel = currentLevelNumber + 1;
        UnlockLevel(nextLevel); // Unlock next level
        TeleportToScene(GetSceneIndex(nextLevel)); // Go to next scene
    }
    // ---------------------------------------------------------
    // LEVEL 3 ➝ LEVEL 4
    // ---------------------------------------------------------
    public void Level3_To_Level4()
    {
        UnlockLevel(4);
        // Index 6 equals GetSceneIndex(4); these branch methods use fixed indexes instead of the
        // lookup.
        TeleportToScene(6);
    }
    // ---------------------------------------------------------
    // LEVEL 3 ➝ LEVEL 5
    // ---------------------------------------------------------
    public void Level3_To_Level5()
    {
        UnlockLevel(5);
        TeleportToScene(7);
    }
    // ---------------------------------------------------------
    // LEVEL 4 ➝ BACK TO LEVEL 3 ONLY (NO UNLOCK CHANGE)
    // ---------------------------------------------------------
    // BUTTON ➝ LEVEL 4
    public void Level4_BackTo_Level3()
    {
        TeleportToScene(5);
    }
    // SCENE INDEX MANAGEMENT
    private int GetSceneIndex(int level)
    {
        switch (level)
        {
            case 1: return 3;
            case 2: return 4;
            case 3: return 5;
            case 4: return 6;
            case 5: return 7;
            case 6: return 8;
            // Any level outside 1 to 6, such as 0 or 7, maps to level 1's scene.
            default: return 3;
        }
    }
}
