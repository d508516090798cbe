/*
 * Loads a scene by build-settings index and logs an error for any index outside 0 to
 * sceneCountInBuildSettings − 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    // Use BuildSettings index
    public void LoadSceneByIndex(int index)
    {
        if (index < 0 || index >= SceneManager.sceneCountInBuildSettings)
        {
            Debug.LogError("Scene index out of range!");
            return;
        }

        SceneManager.LoadScene(index);
    }
}
