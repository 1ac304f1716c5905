/*
 * Shows the banner ad whenever the scene named MainMenuScene loads, unless the AdsController on
 * the same GameObject reports ads as disabled. Awake starts the ads service and caches that
 * controller. OnEnable and OnDisable add and remove the scene-loaded handler as a pair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class AdsBanner : MonoBehaviour
{
    public string bannerPlacement = "BannerAds";
    public bool testMode = false;
    public const string gameID = "YOUR_GAME_ID";
    AdsController adsController;

    // Awake, not Start: the scene-loaded message that shows the banner comes before Start.
    void Awake()
    {
        Advertisement.Initialize(gameID, testMode);
        adsController = GetComponent<AdsController>();
    }

    IEnumerator ShowBannerWhenReady()
    {
        while(!Advertisement.IsReady("banner"))
        {
            yield return new WaitForSeconds(0.5f);
        }

        Advertisement.Banner.Show(bannerPlacement);
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        // Removing the handler stops the static sceneLoaded event from calling into this component
        // while it is disabled.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // The banner is shown at once, with no readiness polling, and adsController must already
        // have been set in Awake.
        if(scene.name == "MainMenuScene" && !adsController.adsDisabled)
        {
            Advertisement.Banner.Show(bannerPlacement);
        }
    }
}
