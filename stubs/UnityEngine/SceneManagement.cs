// Stand-in for Unity's scene manager, written for this project: scenes are built by the host in sceneLoaded.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public class SceneManager
    {
        static Scene active;

        public static int sceneCountInBuildSettings { get; set; } = 1;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        // Destroys every object not kept by DontDestroyOnLoad, then lets the host build the scene.
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.UnloadScene();
            active = new Scene { buildIndex = sceneBuildIndex };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
