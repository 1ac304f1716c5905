/*
 * Handles the menu buttons shared by the main menu scene and the Blockburg scene. Settings and
 * ShopButton each swap the button group for a panel and back through EMOpenCloseMotion, and both
 * toggle one IsPressed flag. Both call ShopScript on the same object to refresh highlights.
 * StartGame and ExitGame branch on currentScene; OnSceneLoaded fills it, and also fills
 * interfaceManager when Blockburg loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    [Header("UI")]
    public GameObject playButton;
    public GameObject settingsButton;
    public GameObject Achivements;
    public GameObject ExitButton;
    public GameObject Social;
    public GameObject shopButton;
    public GameObject leaderBoard;

    public GameObject crystal;
    public GameObject money;

    [Header("Panels")]
    public GameObject settingPanel;
    public GameObject shopPanel;
    public GameObject pausePanel;

    [Header("Shop")]
    public GameObject policeTopic;
    public GameObject weaponTopic;
    public GameObject policePanel;
    public GameObject weaponPanel;
    public GameObject moneyPanel;

    /// <summary>
    /// Shared by Settings and ShopButton: each call runs the branch opposite to the previous call
    /// of either method, then flips the flag.
    /// </summary>
    bool IsPressed;

    public bool tutorial;
    private InterfaceManager interfaceManager;

    Scene currentScene;

    /// <summary>
    /// Set in Start, so it points at the most recently started instance.
    /// </summary>
    public static MainMenuController Instance { get; private set; }

    public void Start()
    {
        Instance = this;
        // The shop panel starts closed, without animation arguments beyond false.
        shopPanel.GetComponent<EMOpenCloseMotion>().Close(false);
    }

    public void Update()
    {
        // Escape quits from the main menu scene and goes back to it from Blockburg.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitGame();
        }
    }

    public void ShowAchivements()
    {
        GooglePlayManager.ShowAchivementsUI();
    }

    public void ShowLeaderboards()
    {
        GooglePlayManager.ShowLeaderboardsUI();
    }

    public void Settings()
    {
        if (!IsPressed)
        {
            // The settings panel is activated before its open motion plays; on close it is only
            // animated shut, not deactivated.
            settingPanel.SetActive(true);

            money.GetComponent<EMOpenCloseMotion>().Close(false);
            crystal.GetComponent<EMOpenCloseMotion>().Close(false);
            shopButton.GetComponent<EMOpenCloseMotion>().Close(false);
            leaderBoard.GetComponent<EMOpenCloseMotion>().Close(false);
            Social.GetComponent<EMOpenCloseMotion>().Close(false);
            ExitButton.GetComponent<EMOpenCloseMotion>().Close(false);
            Achivements.GetComponent<EMOpenCloseMotion>().Close(false);
            playButton.GetComponent<EMOpenCloseMotion>().Close(false);

            settingPanel.GetComponent<EMOpenCloseMotion>().Open(false);

            shopButton.GetComponent<EMSimpleMotion>().Reset();
        }
        if (IsPressed)
        {
            money.GetComponent<EMOpenCloseMotion>().Open(false);
            crystal.GetComponent<EMOpenCloseMotion>().Open(false);
            shopButton.GetComponent<EMOpenCloseMotion>().Open(false);
            leaderBoard.GetComponent<EMOpenCloseMotion>().Open(false);
            Social.GetComponent<EMOpenCloseMotion>().Open(false);
            ExitButton.GetComponent<EMOpenCloseMotion>().Open(false);
            Achivements.GetComponent<EMOpenCloseMotion>().Open(false);
            playButton.GetComponent<EMOpenCloseMotion>().Open(false);

            settingPanel.GetComponent<EMOpenCloseMotion>().Close(false);
            // After the buttons are restored, ShopScript re-checks whether the shop button should
            // be highlighted.
            GetComponent<ShopScript>().CheckIfCanHighLightShopButton();
        }
        IsPressed = !IsPressed;
    }

    public void ShopButton()
    {
        if (!IsPressed)
        {
            playButton.GetComponent<EMOpenCloseMotion>().Close(false);
            settingsButton.GetComponent<EMOpenCloseMotion>().Close(false);
            Achivements.GetComponent<EMOpenCloseMotion>().Close(false);
            ExitButton.GetComponent<EMOpenCloseMotion>().Close(false);
            Social.GetComponent<EMOpenCloseMotion>().Close(false);
            leaderBoard.GetComponent<EMOpenCloseMotion>().Close(false);
            shopPanel.GetComponent<EMOpenCloseMotion>().Open(false);

            // The shop opens on the gems panel with the money, police and weapon panels hidden or
            // closed.
            GetComponent<ShopScript>().gemsPanel.SetActive(true);
            moneyPanel.SetActive(false);

            policePanel.GetComponent<EMOpenCloseMotion>().Close(false);
            weaponPanel.SetActive(false);

            // Police and weapon topics are hidden in the main menu and shown in Blockburg. In
            // tutorial mode the weapon topic is hidden again, and the police topic and bribe
            // button highlights are checked.
            if (currentScene.name == "MainMenuScene")
            {
                policeTopic.SetActive(false);
                weaponTopic.SetActive(false);
            }
            if (currentScene.name == "Blockburg")
            {
                policeTopic.SetActive(true);
                weaponTopic.SetActive(true);

                if (tutorial)
                {
                    weaponTopic.SetActive(false);
                    GetComponent<ShopScript>().CheckIfCanHighLightPoliceTopic();
                    GetComponent<ShopScript>().CheckIfCanHighLightBribeButton();
                }

                // Runs in Blockburg whether or not tutorial is set.
                GetComponent<ShopScript>().CheckIfCanHighLightWeaponTopic();
            }
        }
        if (IsPressed)
        {
            playButton.GetComponent<EMOpenCloseMotion>().Open(false);
            settingsButton.GetComponent<EMOpenCloseMotion>().Open(false);
            Achivements.GetComponent<EMOpenCloseMotion>().Open(false);
            ExitButton.GetComponent<EMOpenCloseMotion>().Open(false);
            Social.GetComponent<EMOpenCloseMotion>().Open(false);
            leaderBoard.GetComponent<EMOpenCloseMotion>().Open(false);
            shopPanel.GetComponent<EMOpenCloseMotion>().Close(false);


            if (currentScene.name == "Blockburg")
            {
                // Closing the shop in Blockburg resets the weapon through ShopScript.
                GetComponent<ShopScript>().SetWeaponToDefault();
            }

        }
        IsPressed = !IsPressed;
    }

    public void StartGame()
    {
        // The main menu loads Blockburg. Blockburg sets isPausePresed before calling PauseButton
        // on the InterfaceManager found at load. If currentScene matches neither name, nothing
        // happens.
        if (currentScene.name == "MainMenuScene")
        {
            pausePanel.SetActive(false);
            SceneManager.LoadScene("Blockburg");
        }
        if (currentScene.name == "Blockburg")
        {
            interfaceManager.isPausePresed = true;
            interfaceManager.PauseButton();
        }
    }

    public void ExitGame()
    {
        if (currentScene.name == "MainMenuScene")
        {
            Application.Quit();
        }
        if (currentScene.name == "Blockburg")
        {
            SceneManager.LoadScene("MainMenuScene");
        }
    }

    /// <summary>
    /// Opens an external page in the system browser.
    /// </summary>
    public void FaceBook()
    {
        Application.OpenURL("https://www.facebook.com/Example-Studio-000000000000000");
    }

    public void YouTube()
    {
        Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
    }

    private void OnEnable()
    {

        // currentScene and interfaceManager are filled only by this callback, so they are empty
        // until a scene load is seen after enabling.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Stores the active scene, which can differ from the loaded scene when loading additively.
        currentScene = SceneManager.GetActiveScene();

        if (scene.name == "Blockburg")
        {
            // The InterfaceManager is looked up only for Blockburg, so StartGame's pause branch
            // needs that load to have happened first.
            interfaceManager = FindObjectOfType<InterfaceManager>();
        }
    }
}
