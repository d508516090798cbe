/*
 * Loads the scene at sceneIndex once; any Skip call after the first is ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoSceneLoader : MonoBehaviour
{
    private bool hasLoaded = false;
    public int sceneIndex = 1;

    public void Skip()
    {
        if (hasLoaded) return;

        hasLoaded = true;
        SceneManager.LoadScene(sceneIndex);
    }
}
