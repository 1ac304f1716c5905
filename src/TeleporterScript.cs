/*
 * Moves the player between linked spots when the use button is pressed: in and out of the home,
 * and from the prison exit to the escape point. After each move it re-places the camera through
 * CameraScript. Entering or leaving home also moves the spawner and changes the music through
 * SpawnerAndAudioMethod, and shows a navigator on leaving home once tutorialCondition 2 has been
 * saved. Escaping prison adds eleven kills to the wanted level. IconChange picks the use button's
 * sprite from currentTeleport's name, which UseButton also reads and closePanels clears.
 */
using UnityEngine;
using UnityEngine.UI;
using TrafficSystem;

public class TeleporterScript : MonoBehaviour
{  
    public GameObject currentTeleport;
    public GameObject HomeEnter, HomeExit;
    public GameObject escapePoint;
    public GameObject button;
    public Transform player;
    /// <summary>
    /// Use-button sprites: index 0 for doors and the home, 1 for shop keepers, 2 for the prison
    /// exit.
    /// </summary>
    public Sprite[] Image;

    /// <summary>
    /// insideHome and isSpawnerOutside both flip on every home teleport, so they stay in step.
    /// Starting at home sets both true.
    /// </summary>
    public bool insideHome;
    public bool isSpawnerOutside;

    public int tutorialCondition;

    private TrafficSystemManager trafficsystem;
    private CameraScript cameraScript;

    public GameObject navigator;
    public GameObject textBubble;
    
    private void Start()
    {
        // A saved location of "Home" puts the player at a fixed point in the home and sets both
        // flags; any other value leaves the scene's own placement.
        string playerLocation = PlayerPrefs.GetString("playerLocation");
        if (playerLocation == "Home")
        {                                   
            player.position = new Vector3(-895f, 0, 8f);
            insideHome = true;
            isSpawnerOutside = true;
        }
        // The camera is positioned after any relocation so that it starts on the player.
        cameraScript = FindObjectOfType<CameraScript>();
        cameraScript.SetCameraPosition();
    }

    public void UseButton()
    {       
        if (currentTeleport != null)
        {
            if (currentTeleport.name == "HomeEnterance" || currentTeleport.name == "HomeExit")
            {
                SpawnerAndAudioMethod();
                // Read fresh on each home use, so a value saved by the shop's tutorial purchase
                // takes effect the next time the player leaves home.
                tutorialCondition = PlayerPrefs.GetInt("tutorialCondition");

                // insideHome changes only after both branches, so exactly one of them runs. Inside
                // moves the player to HomeEnter and may show the navigator; outside moves them to
                // HomeExit and hides it.
                if (insideHome)
                {
                    button.GetComponent<Image>().sprite = Image[0];                    
                    player.position = new Vector3(HomeEnter.transform.position.x, HomeEnter.transform.position.y, HomeEnter.transform.position.z);
                    cameraScript.SetCameraPosition();
                    if (tutorialCondition == 2)
                    {
                        navigator.SetActive(true);
                    }                  
                } 
                if (!insideHome)
                {
                    button.GetComponent<Image>().sprite = Image[0];
                    player.position = new Vector3(HomeExit.transform.position.x, HomeExit.transform.position.y, HomeExit.transform.position.z);
                    cameraScript.SetCameraPosition();
                    navigator.SetActive(false);
                }               
                insideHome = !insideHome;                     
            }

            // Each AddKillsToCounter call adds one kill up to the cap of 40 and reruns the
            // wanted-level update. Eleven calls take 0 kills to 11, the second tier with a 700
            // bribe price, and take 35 kills to 40.
            if (currentTeleport.name == "PrisonExit")
            {
                button.GetComponent<Image>().sprite = Image[2];
                player.position = new Vector3(escapePoint.transform.position.x, escapePoint.transform.position.y, escapePoint.transform.position.z);
                cameraScript.SetCameraPosition();
                trafficsystem = FindObjectOfType<TrafficSystemManager>();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
                trafficsystem.AddKillsToCounter();
            }                     
        }                           
    }
    /// <summary>
    /// Unlike UseButton, this reads currentTeleport without a null check, so it must be set before
    /// the call.
    /// </summary>
    public void IconChange()
    {
        if (currentTeleport.name == "WeaponShopKeeper" || currentTeleport.name == "FoodShopKeeper")
        {
            button.GetComponent<Image>().sprite = Image[1];
        }
        if (currentTeleport.name == "EnterFoodShop" || currentTeleport.name == "ExitFoodShop" || currentTeleport.name == "EnterWeaponShop" || currentTeleport.name == "ExitWeaponShop")
        {
            button.GetComponent<Image>().sprite = Image[0];
        }
        if (currentTeleport.name == "PrisonExit")
        {
            button.GetComponent<Image>().sprite = Image[2];
        }
        if (currentTeleport.name =="HomeExit" || currentTeleport.name == "HomeEnterance")
        {
            button.GetComponent<Image>().sprite = Image[0];
        }
    }

    /// <summary>
    /// When isSpawnerOutside is true, the scene's "Spawner" is attached to the player at its local
    /// origin so it travels with them, and MusicTrack_2 plays. When false, the spawner is detached
    /// and MusicTrack_3 plays. A track starts only if it is not already playing, and the flag flips
    /// at the end so the next call does the other branch.
    /// </summary>
    public void SpawnerAndAudioMethod()
    {
        if (isSpawnerOutside)
        {
            GameObject spawner = GameObject.Find("Spawner");
            spawner.transform.parent = player.transform;
            spawner.transform.localPosition = new Vector3(0, 0, 0);
            if (AudioController.IsPlaying("MusicTrack_2") == false)
            {
                AudioController.PlayMusic("MusicTrack_2", 1f, 0f, 0f);
            }
        }
        if (!isSpawnerOutside)
        {
            GameObject spawner = GameObject.Find("Spawner");
            spawner.transform.parent = null;
            if (AudioController.IsPlaying("MusicTrack_3") == false)
            {
                AudioController.PlayMusic("MusicTrack_3", 1f, 0f, 0f);
            }
        }
        isSpawnerOutside = !isSpawnerOutside;
    }

    public void closePanels()
    {
        // With no current teleport, UseButton does nothing.
        currentTeleport = null;
    }
}
