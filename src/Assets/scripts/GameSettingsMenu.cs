/*
 * Fills a settings panel from the current resolution, quality, fullscreen and mixer state at
 * Start. Public setters, intended for UI callbacks, apply each change directly. Resolutions are
 * cached from Screen.resolutions, so a dropdown index maps one to one onto that array in
 * SetResolution.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using TMPro;
using System.Collections.Generic;

public class GameSettingsMenu : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_Dropdown graphicsDropdown;
    public Slider musicSlider;
    public Slider sfxSlider;
    public Toggle fullscreenToggle;
    public TMP_Dropdown resolutionDropdown;

    [Header("Audio Mixers")]
    public AudioMixer musicMixer;
    public AudioMixer sfxMixer;

    Resolution[] resolutions;
    void Start()
    {
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();
        // Stays 0 when no listed mode matches the current size, so the dropdown then shows the
        // first entry.
        int currentResIndex = 0;

        for (int i = 0; i < resolutions.Length; i++)
        {
            string option =
                resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);

            // Only width and height are compared, so when several modes share a size, the last one
            // listed is selected.
            if (resolutions[i].width == Screen.currentResolution.width &&
                resolutions[i].height == Screen.currentResolution.height)
            {
                currentResIndex = i;
            }
        }

        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentResIndex;
        resolutionDropdown.RefreshShownValue();

        // The quality level index is used as the option index, so the dropdown entries must follow
        // the quality level order.
        graphicsDropdown.value = QualitySettings.GetQualityLevel();
        fullscreenToggle.isOn = Screen.fullScreen;
        // GetFloat succeeds only for a parameter exposed under that name; otherwise the slider
        // keeps its inspector value.
        if (musicMixer.GetFloat("MusicVolume", out float musicVol))
            musicSlider.value = musicVol;

        if (sfxMixer.GetFloat("SFXVolume", out float sfxVol))
            sfxSlider.value = sfxVol;
    }
    public void SetGraphicsQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }

    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = resolutions[resolutionIndex];
        // Passes the current fullscreen flag so changing resolution does not toggle the window
        // mode.
        Screen.SetResolution(resolution.width,resolution.height,Screen.fullScreen);
    }

    public void SetMusicVolume(float volume)
    {
        // The slider value is written to the mixer unchanged, so the slider range must match the
        // parameter's units.
        musicMixer.SetFloat("MusicVolume", volume);
    }

    public void SetSFXVolume(float volume)
    {
        sfxMixer.SetFloat("SFXVolume", volume);
    }
}
