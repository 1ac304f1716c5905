/*
 * Holds the player's currency and kill counters, loading gems and money from PlayerPrefs at start.
 * UpdateMoneyAndGemsAmount refreshes both labels and saves both values, so callers change money or
 * gems and then call it. AddKillToTotal posts the running kill total to a leaderboard.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    [Header("Variables")]
    public int gems;
    public int money;
    public int policemanKilled;
    public int SWATKilled;
    public int soldiersKilled;
    public int gangsterskilled;
    public int totalKills;
    public int carsDestroyed;
    public int carsStolen;

    public TextMeshProUGUI moneyText;
    public TextMeshProUGUI gemsText;

    void Start()
    {
        // Missing keys read as 0 on a first run.
        gems = PlayerPrefs.GetInt("gems");
        money = PlayerPrefs.GetInt("money");

        UpdateMoneyAndGemsAmount();
    }

    public void AddKillToTotal()
    {
        // Counts the kill and posts the new total to the leaderboard.
        totalKills++;

        GooglePlayManager.AddScoreToLeaderboards("LEADERBOARD_ID_PLACEHOLDER", totalKills);
    }

    public void UpdateMoneyAndGemsAmount()
    {
        moneyText.text = money.ToString();
        gemsText.text = gems.ToString();

        PlayerPrefs.SetInt("gems", gems);
        PlayerPrefs.SetInt("money", money);

        // The unlock is requested on every refresh while money is at or above 25000.
        if(money >= 25000)
        {
            GooglePlayManager.UnlockAchivement("ACHIEVEMENT_ID_PLACEHOLDER");
        }
    }

}
