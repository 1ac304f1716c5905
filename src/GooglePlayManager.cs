/*
 * Configures and activates the Google Play Games platform and starts sign-in when the object
 * starts; the static helpers then report achievements and scores or open the platform UIs through
 * Unity's Social API. Every result callback is empty, so failures pass silently.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayManager : MonoBehaviour
{
    void Start()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        SighnIn();
    }

    void SighnIn()
    {
        Social.localUser.Authenticate((bool succes) => { });
    }

    public static void UnlockAchivement(string id)
    {
        // A progress of 100 reports the achievement as fully unlocked.
        Social.ReportProgress(id, 100, (bool succes) => { });
    }
    public static void IncrementAchivement(string id, int stepsToIncrement)
    {
        PlayGamesPlatform.Instance.IncrementAchievement(id, stepsToIncrement, (bool succes) => { });
    }
    public static void ShowAchivementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public static void AddScoreToLeaderboards(string leaderboardID,long score)
    {
        Social.ReportScore(score, leaderboardID, (bool succes)=> { });
    }
    public static void ShowLeaderboardsUI()
    {
        Social.ShowLeaderboardUI();
    }
}
