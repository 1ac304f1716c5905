/*
 * Runs the in-game shop. It switches between the police, money, gems and weapon panels and spends
 * the money and gems held by the ScoreManager on the same GameObject. When a purchase is refused,
 * it shows insufficientPanel. A bribe asks TrafficSystemManager to lower the wanted tier, at a
 * price set by the current kill count. Buying a weapon adds ammunition to the WeaponController
 * that is found when Blockburg loads, and weapon indices are parsed from the names of the pressed
 * UI buttons. During the two tutorial parts, the bribe and the first weapon purchase also start
 * HomieScript's next line and call MainMenuController's ShopButton and StartGame.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using ControlFreak2.Demos.Characters;
using TrafficSystem;

public class ShopScript : MonoBehaviour
{
    [Header("Shop Panels")]
    public GameObject policePanel;
    public GameObject moneyPanel;
    public GameObject gemsPanel;
    public GameObject weaponPanel;

    [Header("MSC")]
    public GameObject[] shopItems;
    public GameObject policeTopic;
    /// <summary>
    /// Shop copy of the wanted-level stars. TrafficSystemManager switches these on and off using
    /// the same indices as its own HUD stars, so this array must be at least as long as that stars
    /// array.
    /// </summary>
    public GameObject[] starts;
    public GameObject shopButton;
    public GameObject bribeButton;
    public GameObject weaponTopic;
    public GameObject insufficientPanel;

    [Header("Variables")]
    public bool tutorialPart_1;
    public bool tutorialPart_2;

    private bool panelIsActive;
    /// <summary>
    /// Written only by OnSceneLoaded, so it stays null until MainMenuScene or Blockburg loads after
    /// this component is enabled. PoliceTopic treats null like any non-menu scene.
    /// </summary>
    private string currentSceneName;
    private float alpha;
    /// <summary>
    /// Weapon index parsed from the last pressed button's name by WeaponIndex or Buy, and read by
    /// SetWeapon.
    /// </summary>
    public int currentIndex;

    [Header("Scripts")]
    private ScoreManager scoreManager;
    private TrafficSystemManager trafficSystemManager;
    private HomieScript homieScript;
    /// <summary>
    /// Assigned only when Blockburg loads, so WeaponIndex, Buy and SetWeaponToDefault need that
    /// scene loaded first.
    /// </summary>
    private WeaponController weaponController;

    private void Start()
    {
        scoreManager = GetComponent<ScoreManager>();        
    }

    public void PoliceTopic()
    {
        // In the main menu this does nothing at all, so the other panels keep whatever state they
        // had.
        if (currentSceneName != "MainMenuScene")
        {
            policePanel.GetComponent<EMOpenCloseMotion>().Open(false);
            moneyPanel.SetActive(false);
            gemsPanel.SetActive(false);
            weaponPanel.SetActive(false);
        }
    }

    public void MoneyTopic()
    {
        // The police panel is closed through its EMOpenCloseMotion animation, while the other
        // three are plain active toggles.
        policePanel.GetComponent<EMOpenCloseMotion>().Close(false);
        moneyPanel.SetActive(true);
        gemsPanel.SetActive(false);
        weaponPanel.SetActive(false);
    }

    public void CrystalTopic()
    {
        policePanel.GetComponent<EMOpenCloseMotion>().Close(false);
        moneyPanel.SetActive(false);
        gemsPanel.SetActive(true);
        weaponPanel.SetActive(false);
    }

    public void WeaponTopic()
    {
        policePanel.GetComponent<EMOpenCloseMotion>().Close(false);
        moneyPanel.SetActive(false);
        gemsPanel.SetActive(false);
        weaponPanel.SetActive(true);
    }

    public void CloseInsufficientPanel()
    {
        insufficientPanel.SetActive(false);
    }

    public void BribePolice()
    {
        // Found anew on each call. Its currentKills picks the tier below, and its
        // DecreaseWantedlevel lowers that count once a tier is paid.
        trafficSystemManager = FindObjectOfType<TrafficSystemManager>();
        // Kept so the end of the method can tell whether any tier was paid.
        int moneyBefore = scoreManager.money;

        // Tiers: 1-10 kills costs 500, 11-20 costs 700, 21-30 costs 900, 31-39 costs 1100, 40 (the
        // cap) costs 1500. These match the price text set in TrafficSystemManager.Wantedlevel.
        if (trafficSystemManager.currentKills > 0 && trafficSystemManager.currentKills <= 10)
        {
            if (scoreManager.money >= 500)
            {
                scoreManager.money -= 500;
                scoreManager.UpdateMoneyAndGemsAmount();
                trafficSystemManager.DecreaseWantedlevel();

                // The tutorial continues only from the 1-10 tier. HomieScript's next line starts
                // and MainMenuController's ShopButton and StartGame run; tutorialPart_1 is left
                // set.
                if (tutorialPart_1)
                {
                    homieScript = FindObjectOfType<HomieScript>();
                    StartCoroutine(homieScript.Text_3());
                    GetComponent<MainMenuController>().ShopButton();
                    GetComponent<MainMenuController>().StartGame();
                }
            }
        }
        // These tiers are separate ifs checked in ascending order, yet one call pays at most once.
        // DecreaseWantedlevel only lowers currentKills, so with 25 kills the 900 block pays, kills
        // drop to 11, and the 31-39 and 40 blocks no longer match.
        if (trafficSystemManager.currentKills > 10 && trafficSystemManager.currentKills <= 20)
        {
            if (scoreManager.money >= 700)
            {
                scoreManager.money -= 700;
                scoreManager.UpdateMoneyAndGemsAmount();
                trafficSystemManager.DecreaseWantedlevel();
            }
        }
        if (trafficSystemManager.currentKills > 20 && trafficSystemManager.currentKills <= 30)
        {
            if (scoreManager.money >= 900)
            {
                scoreManager.money -= 900;
                scoreManager.UpdateMoneyAndGemsAmount();
                trafficSystemManager.DecreaseWantedlevel();
            }
        }
        if (trafficSystemManager.currentKills > 30 && trafficSystemManager.currentKills < 40)
        {
            if (scoreManager.money >= 1100)
            {
                scoreManager.money -= 1100;
                scoreManager.UpdateMoneyAndGemsAmount();
                trafficSystemManager.DecreaseWantedlevel();
            }
        }
        if (trafficSystemManager.currentKills >= 40)
        {
            if (scoreManager.money >= 1500)
            {
                scoreManager.money -= 1500;
                scoreManager.UpdateMoneyAndGemsAmount();
                trafficSystemManager.DecreaseWantedlevel();
            }
        }
        
        // Shown when a tier was due and nothing was paid.
        if (trafficSystemManager.currentKills>0 && scoreManager.money == moneyBefore)
        {
            // After a paid 1-10 bribe currentKills is already 0, so this check fails there anyway.
            // For higher tiers it is the changed balance that keeps the panel hidden.
            insufficientPanel.SetActive(true);
        }

    }

    /// <summary>
    /// Each highlight check plays the target's EMSimpleMotion only while its tutorial flag is set:
    /// the shop button for either part, the police topic and bribe button for part 1, and the
    /// weapon topic for part 2.
    /// </summary>
    public void CheckIfCanHighLightShopButton()
    {
        if (tutorialPart_1 || tutorialPart_2)
        {
            shopButton.GetComponent<EMSimpleMotion>().PlayMotion();
        }
    }

    public void CheckIfCanHighLightPoliceTopic()
    {
        if (tutorialPart_1)
        {
            policeTopic.GetComponent<EMSimpleMotion>().PlayMotion();
        }
    }

    public void CheckIfCanHighLightBribeButton()
    {
        if (tutorialPart_1)
        {
            bribeButton.GetComponent<EMSimpleMotion>().PlayMotion();
        }
    }

    public void CheckIfCanHighLightWeaponTopic()
    {
        if (tutorialPart_2)
        {
            weaponTopic.GetComponent<EMSimpleMotion>().PlayMotion();
        }
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the static sceneLoaded event from
        // calling into a disabled or destroyed instance.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Only these two scene names are tracked; any other scene leaves currentSceneName and
        // weaponController as they were.
        if (scene.name == "MainMenuScene")
        {
            currentSceneName = SceneManager.GetActiveScene().name;
        }
        if(scene.name == "Blockburg")
        {
            currentSceneName = SceneManager.GetActiveScene().name;
            weaponController = FindObjectOfType<WeaponController>();
        }     
    }

    public void MoneyOffer_2()
    {
        // Gem-to-money trades: 10 gems buy 6000 here and 15 gems buy 12000 below. A short gem
        // balance only shows insufficientPanel.
        if (scoreManager.gems >= 10)
        {
            scoreManager.gems -= 10;
            scoreManager.money += 6000;
            scoreManager.UpdateMoneyAndGemsAmount();
        }
        else
        {
            insufficientPanel.SetActive(true);
        }
    }

    public void MoneyOffer_3()
    {
        if (scoreManager.gems >= 15)
        {
            scoreManager.gems -= 15;
            scoreManager.money += 12000;
            scoreManager.UpdateMoneyAndGemsAmount();
        }
        else
        {
            insufficientPanel.SetActive(true);
        }
    }

    public void WeaponIndex()
    {
        // The selected button's GameObject name must be a plain integer such as "3", otherwise
        // Int32.Parse throws and nothing is selected.
        currentIndex = Int32.Parse(EventSystem.current.currentSelectedGameObject.name);
        Debug.Log(currentIndex);
        // A weapon is equipped only if it is unlocked and still has ammunition; for other buttons
        // the index is just logged.
        if (weaponController.isAvailable[currentIndex] && weaponController.bulletsCounter[currentIndex]>0)
        {
            weaponController.selectedWeapon = currentIndex;
            weaponController.SelectWepon();
        }
    }

    /// <summary>
    /// Index 5 gets 50 rounds per purchase and every other index gets 100. Counts add up, so each
    /// repeat purchase of index 1 adds another 100. Either way the weapon is marked available and
    /// the counter display refreshed.
    /// </summary>
    private void SetWeapon()
    {
        if(currentIndex == 5)
        {
            weaponController.bulletsCounter[currentIndex] = weaponController.bulletsCounter[currentIndex]+50;
            weaponController.isAvailable[currentIndex] = true;
            weaponController.RefreshBulletCounter();
        }
        if (currentIndex != 5)
        {
            weaponController.bulletsCounter[currentIndex] = weaponController.bulletsCounter[currentIndex] + 100;
            weaponController.isAvailable[currentIndex] = true;
            weaponController.RefreshBulletCounter();
        }
    }

    /// <summary>
    /// Index 0 has no price in Buy and is set here directly, without the availability and
    /// ammunition check that WeaponIndex makes.
    /// </summary>
    public void SetWeaponToDefault()
    {
        weaponController.selectedWeapon = 0;
        weaponController.SelectWepon();
    }

    public void Buy()
    {
        // Here the index comes from the parent of the pressed button, so the buy button must sit
        // under an object named with the weapon index. selectedWeapon is written before any price
        // check and keeps that value even when the purchase is refused.
        currentIndex = Int32.Parse(EventSystem.current.currentSelectedGameObject.transform.parent.name);
        weaponController.selectedWeapon = currentIndex;

        // The tutorial purchase is free. It saves tutorialCondition 2, which TeleporterScript
        // reads to show the navigator, then clears the flag; the paid block runs only otherwise.
        if (tutorialPart_2)
        {           
            weaponController.SelectWepon();
            SetWeapon();
            homieScript = FindObjectOfType<HomieScript>();
            StartCoroutine(homieScript.Text_5());
            PlayerPrefs.SetInt("tutorialCondition", 2);
            GetComponent<MainMenuController>().ShopButton();
            GetComponent<MainMenuController>().StartGame();
            // Cleared last, so later purchases take the paid path. The money display is not
            // refreshed on this path.
            tutorialPart_2 = false;
        }
        else
        {
            // Prices: indices 1, 2, 3, 6, 7 and 8 cost 250, 500, 700, 850, 450 and 750 money, and
            // 4 and 5 cost 5 and 10 gems. For each index the shortfall check comes before the
            // paying check, and only the paying block changes a balance, so one of each pair
            // fires. An index outside 1 to 8 does nothing but refresh the display.
            if (currentIndex == 1 && scoreManager.money < 250)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 1 && scoreManager.money >= 250)
            {
                scoreManager.money -= 250;
                weaponController.SelectWepon();
                SetWeapon();
            }
            if (currentIndex == 2 && scoreManager.money < 500)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 2 && scoreManager.money >= 500)
            {
                scoreManager.money -= 500;
                weaponController.SelectWepon();
                SetWeapon();
            }
            if (currentIndex == 3 && scoreManager.money < 700)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 3 && scoreManager.money >= 700)
            {
                scoreManager.money -= 700;
                weaponController.SelectWepon();
                SetWeapon();
            }
            if (currentIndex == 4 && scoreManager.gems < 5)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 4 && scoreManager.gems >= 5)
            {
                scoreManager.gems -= 5;
                weaponController.SelectWepon();
                SetWeapon();
            }
            if (currentIndex == 5 && scoreManager.gems < 10)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 5 && scoreManager.gems >= 10)
            {
                scoreManager.gems -= 10;
                weaponController.SelectWepon();
                SetWeapon();
            }
            if (currentIndex == 6 && scoreManager.money < 850)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 6 && scoreManager.money >= 850)
            {
                scoreManager.money -= 850;
                weaponController.SelectWepon();
                SetWeapon();
            }
            if (currentIndex == 7 && scoreManager.money < 450)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 7 && scoreManager.money >= 450)
            {
                scoreManager.money -= 450;
                weaponController.SelectWepon();
                SetWeapon();
            }
            if (currentIndex == 8 && scoreManager.money < 750)
            {
                insufficientPanel.SetActive(true);
            }
            if (currentIndex == 8 && scoreManager.money >= 750)
            {
                scoreManager.money -= 750;
                weaponController.SelectWepon();
                SetWeapon();
            }
            // Runs after every paid-path attempt, including refused ones.
            scoreManager.UpdateMoneyAndGemsAmount();
        }
    }
}
