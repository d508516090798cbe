/*
 * Toggles pause with Escape by swapping the pause and gameplay panels and setting Time.timeScale
 * to 0 or 1; both panels must be assigned.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    [Header("UI Panels")]
    public GameObject pauseUI; 
    public GameObject normalPlayerUI;
    public bool isPaused = false;

    void Start()
    {
        // Forces the unpaused state on load, so a scene entered with timeScale left at 0 still
        // runs.
        ResumeGame();
    }

    void Update()
    {

        // Update keeps running at timeScale 0, so Escape can also unpause.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused) ResumeGame();
            else PauseGame();
        }

  
    }


    public void PauseGame()
    {
        //showing our pause UI and hiding the normal UI
        pauseUI.SetActive(true);
        normalPlayerUI.SetActive(false);
      
        Time.timeScale = 0f;
        isPaused = true;
        Debug.Log("Game Paused");
    }

    public void ResumeGame()
    {
        pauseUI.SetActive(false);
        normalPlayerUI.SetActive(true);
        Time.timeScale = 1f;
        isPaused = false;
        Debug.Log("Game Resumed");
    }
}
