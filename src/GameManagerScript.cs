/*
 * Runs the gang-war loop: kills of rival gangsters made inside a territory are counted, and at
 * four kills a war starts on the player's current territory. The war ends when the wave spawner
 * reports wave 3 with no enemies left, or when a countdown started by leaving the territory runs
 * out. Both paths go through StopGangWar, which resets the kill count, the traffic and rival
 * behaviour, and the wave spawner. Status and wave texts fade through coroutines that share
 * gangWarTimer and currentWaveTimer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ControlFreak2.Demos.Characters;
using ControlFreak2;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TrafficSystem;

public class GameManagerScript : MonoBehaviour
{
    [Header("Gang war status")]
    public float gangWarTimer;
    public bool gangWarStart;
    public Text gangWarStatus;
    public int RivalGangKills;
    [Header("Gang wave status")]
    public Text currentWave;
    public float currentWaveTimer;
    [SerializeField]
    Color[] fullColor;
    [SerializeField]
    Color[] lowColor;

    public int countdownValue = 10;
    public bool insideTerritory;
    public GameObject player;
    public GameObject selctedTerritory;
    public GameObject incomeKepper;
    TerritoryIncomeCounter territoryIcomeCounter;
    GangsterWaveSpawner gangsterWaveSpawner;
    TrafficSpawner trafficSpawner;
    ScoreManager scoreManager;
    public int countdown;
    public int condition;
    public bool missionIsActive;
    Coroutine countdownCoroutine;
    public void Start()
    {
        scoreManager = FindObjectOfType<ScoreManager>();
        gangsterWaveSpawner = GetComponent<GangsterWaveSpawner>();
        trafficSpawner = FindObjectOfType<TrafficSpawner>();
        // Tutorial step 5 turns the mission flag off, so a finished war will not call the homie's
        // TerritoryTaken.
        condition = PlayerPrefs.GetInt("tutorialCondition");
        if(condition == 5)
        {
            missionIsActive = false;
        }
    }
    /// <summary>
    /// Kills count only while the player stands in a territory; each counted kill re-checks whether
    /// a war should start or end.
    /// </summary>
    public void CheckIfCanAddKills()
    {
        if(player.GetComponent<PlayerController>().currentTerritory != null)
        {
            RivalGangKills = RivalGangKills + 1;
            TerritoryStatus();
        }
    }
    public void TerritoryStatus()
    {
        //start gang war
        if (RivalGangKills == 4 && player.GetComponent<PlayerController>().currentTerritory != null && gangWarStart==false && player.GetComponent<PlayerController>().currentTerritory.GetComponent<TerritoryScript>().spriteIndex != 1)
        {
            // Retarget the war to the territory the player is in now.
            selctedTerritory = player.GetComponent<PlayerController>().currentTerritory;
            gangWarStart = true;
            // The traffic spawner stops adding gangsters during the war and resumes in
            // StopGangWar.
            trafficSpawner.instantiateGangsterOnEnter = false;
            gangWarStatus.text = "Gang War Started";
            gangWarTimer = 1f;
            gangWarStatus.gameObject.SetActive(true);
            StartCoroutine(AppearWarStatusText());
            StartCoroutine(BlinkSelectedTerritory());
        }
        // This end check runs on every counted kill, whether or not a war has just started here.
        if (gangsterWaveSpawner.enemiesAmount == 0 && gangsterWaveSpawner.waveNumber == 3)
        {
            //end war
            StopGangWar();
            GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_PLACEHOLDER", 1);
            if(missionIsActive == true)
            {
                missionIsActive = false;
                HomieScript homie = FindObjectOfType<HomieScript>();
                homie.TerritoryTaken();
            }
            player.GetComponent<PlayerController>().CheckCurrentTerritory();
        }
    }
    public void TakeProfit()
    {
        territoryIcomeCounter = incomeKepper.GetComponent<TerritoryIncomeCounter>();
        // Income is paid only when it equals exactly 200; any other amount leaves the money and
        // the counter untouched.
        if(territoryIcomeCounter.income == 200f)
        {
            scoreManager.money = scoreManager.money + Mathf.RoundToInt(territoryIcomeCounter.income);
            scoreManager.UpdateMoneyAndGemsAmount();
            territoryIcomeCounter.StartCoroutine("AdjustToZero");
        }
    }
    public void StopGangWar()
    {
        condition = PlayerPrefs.GetInt("tutorialCondition");
        // A war that ends during tutorial step 3 moves the tutorial on to step 4.
        if (condition == 3)
        {
            PlayerPrefs.SetInt("tutorialCondition", 4);
        }
        if (AudioController.IsPlaying("MusicTrack_2")==false)
        {
            AudioController.PlayMusic("MusicTrack_2", 1f, 0f, 0f);
        }
        gangWarStart = false;
        trafficSpawner.instantiateGangsterOnEnter = true;
        RivalGangKills = 0;
        gangWarStatus.text = "Gang War Over";
        StartCoroutine(SetSelectedTerritoryToDefault());
        currentWave.color = new Color(255, 255, 255, 0);
        gangWarTimer = 1f;
        gangWarStatus.gameObject.SetActive(true);
        StartCoroutine(AppearWarStatusText());
        // Rivals from both the waves and the street gangs flee rather than being removed.
        GameObject[] waveRivals = GameObject.FindGameObjectsWithTag("WaveRivalGang");
        foreach (GameObject rival in waveRivals)
        {
            rival.GetComponent<GangsterWaveAI>().runAway = true;
        }
        GameObject[] rivals = GameObject.FindGameObjectsWithTag("RivalGang");
        foreach (GameObject rival in rivals)
        {
            rival.GetComponent<RivalGangScript>().runAway = true;
        }
        gangsterWaveSpawner.ResetWaveSpawner();
    }
    /// <summary>
    /// Blinks the territory about once per frame until gangWarStart is cleared.
    /// </summary>
    IEnumerator BlinkSelectedTerritory()
    {
        while(gangWarStart == true)
        {
            yield return new WaitForSeconds(0f);
            selctedTerritory.GetComponent<TerritoryScript>().BlinkTerritory();
        }
    }
    IEnumerator SetSelectedTerritoryToDefault()
    {
        yield return new WaitForSeconds(0f);
        selctedTerritory.GetComponent<TerritoryScript>().SetTerritoryToDefault();
    }
    /// <summary>
    /// Lerp goes from lowColor at t = 1 towards fullColor as the timer falls by 0.05 every 0.05 s,
    /// so the fade takes about one second; the text then stays for 2 s before it is hidden.
    /// </summary>
    IEnumerator AppearWarStatusText()
    {
        while (gangWarTimer > 0)
        {
            yield return new WaitForSeconds(.05f);
            gangWarTimer -= .05f;
            gangWarStatus.color = Color.Lerp(fullColor[0], lowColor[0], gangWarTimer);
            if (gangWarTimer <= 0)
            {
                yield return new WaitForSeconds(2f);

                gangWarStatus.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Waits 2 s, then fades like the status text, but hides the wave text 1 s after the fade.
    /// </summary>
    public IEnumerator AppearWavetext()
    {
        yield return new WaitForSeconds(2f);
        while (currentWaveTimer > 0)
        {
            yield return new WaitForSeconds(.05f);
            currentWaveTimer -= .05f;
            currentWave.color = Color.Lerp(fullColor[1], lowColor[1], currentWaveTimer);
            if (currentWaveTimer <= 0)
            {
                yield return new WaitForSeconds(1f);
                currentWave.gameObject.SetActive(false);
            }
        }
    }
    public void PlayerLeaveTerritory()
    {
        insideTerritory = false;
        RivalGangKills = 0;
        // Stopping the old countdown keeps only one countdown running when the player leaves
        // again.
        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
        }
        countdownCoroutine = StartCoroutine(StartCountdown());
    }
    public IEnumerator StartCountdown()
    {
        // With no war running, the coroutine ends at once without touching the status text.
        if(insideTerritory == false && gangWarStart == true)
        {
            countdown = countdownValue;
            Debug.Log("CorotineStartted");
            // With countdownValue 10, the text shows 9 down to 0, one number per second;
            // re-entering the territory or the war ending stops the loop early.
            while (countdown > 0 && insideTerritory == false && gangWarStart == true)
            {
                yield return new WaitForSeconds(1f);
                countdown--;
                gangWarStatus.text = "You are leaving warzone: " + countdown;
                gangWarTimer = 1f;
                gangWarStatus.gameObject.SetActive(true);
            }
            if (insideTerritory == true)
            {
                gangWarStatus.gameObject.SetActive(false);
            }
            // Only a countdown that reached zero ends the war.
            if (countdown == 0)
            {
                StopGangWar();
            }
        }
    }
}
