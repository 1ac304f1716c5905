/*
 * Binds settings sliders to audio volumes and traffic spawn limits, writing each value to
 * PlayerPrefs as it changes. On start, a coroutine restores saved slider values and then applies
 * the three volume settings. Saved traffic limits only reach the sliders here; the traffic manager
 * gets them only when SetCarTraffic or SetPedestrianTraffic runs. ResetSavings wipes every
 * PlayerPrefs key, including the saved currency.
 */
using System.Collections;
using System.Collections.Generic;
using TrafficSystem;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    public Slider soundGlobalSlider;
    public Slider soundMusicSlider;
    public Slider soundFXSlider;
    public Slider carTrafficSlider;
    public Slider pedestrianTrafficSlider;

    TrafficSystemManager trafficSystemManager;

    public void Start()
    {
        StartCoroutine(GetSaveData());
    }

    public void SetGlobalVolume()
    {
        AudioController.SetGlobalVolume(soundGlobalSlider.value);
        PlayerPrefs.SetFloat("soundGlobal", soundGlobalSlider.value);
    }

    public void SetMusicVolume()
    {
        AudioController.SetCategoryVolume("Music", soundMusicSlider.value);
        PlayerPrefs.SetFloat("soundMusic", soundMusicSlider.value);
    }

    public void SetAFXVolume()
    {
        // One FX slider drives both the Weapon and Environment categories.
        AudioController.SetCategoryVolume("Weapon", soundFXSlider.value);
        AudioController.SetCategoryVolume("Environment", soundFXSlider.value);
        PlayerPrefs.SetFloat("soundFX", soundFXSlider.value);
    }


    public void SetCarTraffic()
    {
        // The manager is looked up on every call, so one must exist in the scene.
        trafficSystemManager = FindObjectOfType<TrafficSystemManager>();

        // One slider sets both the moving and parked car limits; 7.6 rounds to 8.
        trafficSystemManager.maxCarSpawnLimit = Mathf.RoundToInt(carTrafficSlider.value);
        trafficSystemManager.maxParkedCarSpawnLimit = Mathf.RoundToInt(carTrafficSlider.value);

        PlayerPrefs.SetInt("CarSpawnLimit", trafficSystemManager.maxCarSpawnLimit);
        PlayerPrefs.SetInt("ParkedCarSpawnLimit", trafficSystemManager.maxParkedCarSpawnLimit);
    }

    public void SetPedestrianTraffic()
    {
        trafficSystemManager = FindObjectOfType<TrafficSystemManager>();

        trafficSystemManager.maxPedSpawnLimit = Mathf.RoundToInt(pedestrianTrafficSlider.value);

        PlayerPrefs.SetInt("PedSpawnLimit", trafficSystemManager.maxPedSpawnLimit);
    }

    IEnumerator GetSaveData()
    {
        // Even a zero wait resumes on a later frame, so the restore runs after other Start
        // methods.
        yield return new WaitForSeconds(0f);

        if (PlayerPrefs.HasKey("PedSpawnLimit"))
        {
            // Limits are stored as ints and loaded into float sliders.
            pedestrianTrafficSlider.value = PlayerPrefs.GetInt("PedSpawnLimit");
        }
        if (PlayerPrefs.HasKey("CarSpawnLimit"))
        {
            carTrafficSlider.value = PlayerPrefs.GetInt("CarSpawnLimit");
        }
        if (PlayerPrefs.HasKey("soundGlobal"))
        {
            soundGlobalSlider.value = PlayerPrefs.GetFloat("soundGlobal");
        }
        if (PlayerPrefs.HasKey("soundMusic"))
        {
            soundMusicSlider.value = PlayerPrefs.GetFloat("soundMusic");
        }
        if (PlayerPrefs.HasKey("soundFX"))
        {
            soundFXSlider.value = PlayerPrefs.GetFloat("soundFX");
        }
        // Volumes are applied even when no keys are saved, using the sliders' current values.
        SetGlobalVolume();
        SetMusicVolume();
        SetAFXVolume();
    }

    void resetSettings()
    {
        PlayerPrefs.SetInt("CarSpawnLimit", 0);
        PlayerPrefs.SetInt("ParkedCarSpawnLimit", 0);
        PlayerPrefs.SetInt("PedSpawnLimit", 0);
        PlayerPrefs.SetInt("soundFX", 0);
        PlayerPrefs.SetInt("soundMusic", 0);
        PlayerPrefs.SetInt("soundGlobal", 0);
    }

    public void ResetSavings()
    {
        // This also clears the gems and money that ScoreManager saves.
        PlayerPrefs.DeleteAll();
    }
}
