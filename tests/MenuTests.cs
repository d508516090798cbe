using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    GameObject[] ui;
    Button[] lv;
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static void Went(int unlocked, int scene) => Assert.Equal((unlocked, scene), (PlayerPrefs.GetInt("UNLOCKED_LEVEL"), Scene));
    string Shown => string.Concat(ui.Select(u => u.activeSelf).Concat(lv.Select(b => b.interactable)).Select(b => b ? 1 : 0));

    // Bundle 1, bundle 2, camera 1, camera 2 (made opposite to a first start), and three level buttons.
    GameLevelManager Menu()
    {
        if (ui == null)
        {
            ui = new GameObject[4];
            for (int i = 0; i < 4; i++) (ui[i] = Make("UI", default)).SetActive(i % 2 == 1);
            lv = new Button[3];
            for (int i = 0; i < 3; i++) lv[i] = Make("Level", default).AddComponent<Button>();
        }
        var m = Add<GameLevelManager>(Make("Menu", default), g =>
        { g.bundle1UI = ui[0]; g.bundle2UI = ui[1]; g.camera1 = ui[2]; g.camera2 = ui[3]; g.levelButtons = lv; });
        Frames(1);
        return m;
    }

    [Fact]
    public void MenuFirstStartThenPlaySavesAndNewGameWipesAndReloads()
    {
        SceneManager.LoadScene(2);
        var m = Menu();
        Assert.Equal("1010100", Shown);
        m.CreateNewSave();
        Assert.Equal(1, PlayerPrefs.GetInt("GAME_STARTED"));
        m.StartNewGame();
        Assert.False(PlayerPrefs.HasKey("GAME_STARTED"));
        Assert.Equal(2, Scene);
        Assert.True(m == null);
    }

    [Fact]
    public void MenuKeepsEarlierUnlocksAndShowsAReturningPlayerBundle2()
    {
        PlayerPrefs.SetInt("UNLOCKED_LEVEL", 2);
        Menu();
        Assert.Equal("1010110", Shown);
        PlayerPrefs.SetInt("GAME_STARTED", 1);
        Menu();
        Assert.Equal("0101110", Shown);
    }

    static LevelUnlocker Exit(int level)
    {
        var u = Make("Exit", default).AddComponent<LevelUnlocker>();
        u.currentLevelNumber = level;
        return u;
    }

    [Fact]
    public void FinishingALevelUnlocksTheNextAndLoadsItsScene()
    {
        Exit(2).CompleteLevel();
        Went(3, 5);
    }

    [Fact]
    public void Level3BranchesUnlock4Or5AndGoingBackOrDownChangesNoUnlock()
    {
        var u = Exit(4);
        u.Level4_BackTo_Level3();
        Went(0, 5);
        u.Level3_To_Level4();
        Went(4, 6);
        u.Level3_To_Level5();
        Went(5, 7);
        u.Level3_To_Level4();
        Went(5, 6);
    }

    [Fact]
    public void SceneLoaderLoadsAnIndexInTheBuildListAndRefusesOthers()
    {
        SceneManager.sceneCountInBuildSettings = 4;
        var loader = Make("Loader", default).AddComponent<SceneLoader>();
        loader.LoadSceneByIndex(4);
        Assert.Equal(0, Scene);
        loader.LoadSceneByIndex(3);
        Assert.Equal(3, Scene);
    }

    [Fact]
    public void IntroSkipLoadsItsSceneOnlyOnce()
    {
        var a = Make("Intro", default).AddComponent<AutoSceneLoader>();
        a.sceneIndex = 2;
        a.Skip();
        Assert.Equal(2, Scene);
        SceneManager.LoadScene(0);
        a.Skip();
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void SettingsShowTheCurrentOnesAndSetEach()
    {
        Screen.SetResolution(2560, 1440, true);
        QualitySettings.SetQualityLevel(1);
        AudioMixer music = new AudioMixer(), sfx = new AudioMixer();
        music.SetFloat("MusicVolume", -20);
        GameSettingsMenu s = null;
        object Open()
        {
            s = Add<GameSettingsMenu>(Make("Settings", default), g =>
            {
                Slider Slider() { var x = g.gameObject.AddComponent<Slider>(); x.minValue = -80; x.value = 1; return x; }
                g.graphicsDropdown = g.gameObject.AddComponent<TMP_Dropdown>();
                g.resolutionDropdown = g.gameObject.AddComponent<TMP_Dropdown>();
                g.fullscreenToggle = g.gameObject.AddComponent<Toggle>();
                g.musicSlider = Slider();
                g.sfxSlider = Slider();
                g.musicMixer = music;
                g.sfxMixer = sfx;
            });
            Frames(1);
            return (s.resolutionDropdown.value, s.graphicsDropdown.value, s.fullscreenToggle.isOn, s.musicSlider.value, s.sfxSlider.value);
        }
        Assert.Equal((2, 1, true, -20f, 1f), Open());
        Assert.Equal("1280 x 720,1920 x 1080,2560 x 1440", string.Join(",", s.resolutionDropdown.options));
        s.SetGraphicsQuality(3);
        s.SetFullscreen(false);
        s.SetResolution(0);
        s.SetMusicVolume(-5);
        s.SetSFXVolume(-7);
        Assert.Equal((0, 3, false, -5f, -7f), Open());
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(2);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        var p = Add<PauseMenu>(Make("Pause", default), m => { m.pauseUI = Make("PauseUI", default); m.normalPlayerUI = Make("HUD", default); });
        Frames(1);
        Assert.False(p.pauseUI.activeSelf);
        for (int i = 0; i < 3; i++)
        {
            Tap(KeyCode.Escape);
            Assert.Equal((i % 2 == 0 ? 0f : 1f, i % 2 == 0, i % 2 == 1), (Time.timeScale, p.pauseUI.activeSelf, p.normalPlayerUI.activeSelf));
        }
    }

    [Fact]
    public void TutorialShowsForItsTimeOnlyOnce()
    {
        var t = Add<TutorialUI>(Make("Tutorial", default), u => u.showTime = 1);
        Seconds(0.9f);
        Assert.True(t != null);
        Seconds(0.2f);
        Assert.True(t == null);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialShown"));
        t = Make("Tutorial", default).AddComponent<TutorialUI>();
        Frames(1);
        Assert.True(t == null);
    }

    static Material[] Dissolving(Action<DisolveScript> set)
    {
        var mesh = Make("Body", default).AddComponent<SkinnedMeshRenderer>();
        mesh.materials = new[] { new Material(), new Material() };
        Add<DisolveScript>(mesh.gameObject, d => { d.skinnedMesh = mesh; set(d); });
        Frames(1);
        Tap(KeyCode.Space);
        return mesh.materials;
    }

    [Fact]
    public void SpaceDissolvesEveryMaterial()
    {
        var m = Dissolving(d => { });
        Seconds(4);
        Assert.All(m, x => Assert.True(x.GetFloat("_DisolveSpeed") >= 1));
    }

    [Fact]
    public void SpaceDoesNotRestartARunningDissolveButRunsAgainAfterIt()
    {
        var m = Dissolving(d => { d.dissolveRate = 0.25f; d.refreshRate = 1; });
        Seconds(1.5f);
        Tap(KeyCode.Space);
        Assert.Equal(0.5f, m[0].GetFloat("_DisolveSpeed"));
        Seconds(3);
        Tap(KeyCode.Space);
        Assert.Equal(0.25f, m[0].GetFloat("_DisolveSpeed"));
    }

    // Ground 0.3 high under the left foot, 0 under the right.
    static FootIK Feet(float y)
    {
        Ground(-1, 0, 0.3f);
        Ground(0, 1);
        var f = Add<FootIK>(Make("Body", new Vector3(0, y, 0)), k =>
        { k.groundLayer = 1 << GroundLayer; k.leftFootTarget = Make("L", default).transform; k.rightFootTarget = Make("R", default).transform; });
        Seconds(1);
        return f;
    }

    static string Soles(FootIK f) => f.leftFootTarget.position + " " + f.rightFootTarget.position;

    [Fact]
    public void FeetTargetsSettleOnTheGroundUnderEachFoot() =>
        Assert.Equal("(-0.20, 0.40, 0.00) (0.20, 0.10, 0.00)", Soles(Feet(0)));

    [Fact]
    public void FeetWithNoGroundInReachHangHalfAMetreBelowTheirRays() =>
        Assert.Equal("(-0.20, 1.50, 0.00) (0.20, 1.50, 0.00)", Soles(Feet(1)));
}
