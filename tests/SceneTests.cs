using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests : Play
{
    [Fact]
    public void SceneLoaderLoadsAnIndexInTheBuildListAndRefusesOthers()
    {
        SceneManager.sceneCountInBuildSettings = 4;
        var loader = Make("Loader", Vector3.zero).AddComponent<SceneLoader>();
        loader.LoadSceneByIndex(4);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        loader.LoadSceneByIndex(3);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
    }
}
