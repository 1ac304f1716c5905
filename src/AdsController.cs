using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Monetization;

public class AdsController : MonoBehaviour
{
    public bool adsDisabled;
    public bool testMode = true;
    ScoreManager scoreManager;

    private string gameId = "YOUR_GAME_ID";
    public string nonRewardedVideoID = "video";
    public string rewardedVideoID = "rewardedVideo";

    // Awake, not Start: the scene-loaded message that shows the banner comes before Start.
    void Awake()
    {
        Monetization.Initialize(gameId, testMode);
        scoreManager = GetComponent<ScoreManager>();
        // Restores a saved ad-removal purchase. While this is true, both Show methods do nothing.
        adsDisabled = PlayerPrefsX.GetBool("isAdsDisabled");
    }

    public void ShowNonRewardedAd()
    {
        if(!adsDisabled)
        {
            StartCoroutine(ShowAdWhenReady());
        }
    }

    public void ShowRewardedAd()
    {
        if(!adsDisabled)
        {
            StartCoroutine(WaitForAd()); //used to wait for the add to show
        }
    }

    public void DisableAdsMethod()
    {
       // Persisting the flag lets Start restore it, so ads stay off in later sessions.
       adsDisabled = true;
       PlayerPrefsX.SetBool("isAdsDisabled", true); //stores value for later use
    }

    IEnumerator ShowAdWhenReady()
    {
        // Checks every 0.25 s with no timeout until the placement is ready.
        while(!Monetization.IsReady(nonRewardedVideoID))
        {
            yield return new WaitForSeconds(0.25f);
        }

        ShowAdPlacementContent ad = null;
        // The cast gives null if the placement holds another content type, and then nothing is
        // shown.
        ad = Monetization.GetPlacementContent(nonRewardedVideoID) as ShowAdPlacementContent;

        if(ad != null)
        {
            ad.Show();
        }
    }

    IEnumerator WaitForAd()
    {
        while(!Monetization.IsReady(rewardedVideoID))
        {
            // Checks readiness every frame instead of on a timer.
            yield return null;
        }

        ShowAdPlacementContent ad = null;
        ad = Monetization.GetPlacementContent(rewardedVideoID) as ShowAdPlacementContent;
        //this is to give money to the player if you look at the add
        if(ad != null)
        {
            ad.Show(AdFinished); //tell us when the ad is finished
        }
    }

    void AdFinished(ShowResult result)
    {
        // Money is paid only for a video watched to the end. Skipped or failed views pay nothing.
        if(result == ShowResult.Finished)
        {
            scoreManager.money += 500;
            scoreManager.UpdateMoneyAndGemsAmount();
        }
    }
}
