/*
 * Controls HUD visibility for pause and the minimap size. PauseButton toggles isPausePresed,
 * closes the bars, minimap, pause button and stars and hides the joysticks and car controls, and
 * opens them again on the next press. While the tutorial flag is set, the unpause half is skipped,
 * so the HUD stays hidden. ExpandeMiniMap switches between the small map and a larger panel and
 * changes the map camera's zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class InterfaceManager : MonoBehaviour
{
    [Header("Interface")]
    public GameObject vestBar;
    public GameObject healthBar;
    public GameObject Armor;
    public GameObject MiniMap;
    public GameObject pauseButton;
    public GameObject stars;
    public GameObject[] carControlls;

    [Header("Controllers")]
    public GameObject joustickMove;
    public GameObject joustickAim;
    public GameObject MiniMapBig;
    public Camera miniMapCamera;

    [Header("Variables")]
    public bool isPausePresed;
    /// <summary>
    /// Set from other scripts during tutorial steps; while true, PauseButton never restores the
    /// HUD.
    /// </summary>
    public bool tutorial;
    private bool isExpanded;
    [Header("MSC")]
    MainMenuController mainMenuController;

    void Start()
    {
        mainMenuController = FindObjectOfType<MainMenuController>();
    }

    public void ExpandeMiniMap()
    {
        // The flag is flipped first, so the first call opens the big map.
        isExpanded = !isExpanded;
        if(!isExpanded)
        {
            MiniMap.SetActive(true);
            MiniMapBig.GetComponent<EMOpenCloseMotion>().Close(false);
            // Orthographic size is half the visible height, so 45 against 200 makes the big map
            // show about 4.4 times as much of the world.
            miniMapCamera.orthographicSize = 45;
        }

        if(isExpanded)
        {
            MiniMap.SetActive(false);
            MiniMapBig.SetActive(true);
            MiniMapBig.GetComponent<EMOpenCloseMotion>().Open(false);
            miniMapCamera.orthographicSize = 200;
        }

    }

    public void PauseButton()
    {
        isPausePresed = !isPausePresed;
        if (isPausePresed)
        {
            mainMenuController.pausePanel.SetActive(true);
            vestBar.GetComponent<EMOpenCloseMotion>().Close(false);
            healthBar.GetComponent<EMOpenCloseMotion>().Close(false);
            Armor.GetComponent<EMOpenCloseMotion>().Close(false);
            MiniMap.GetComponent<EMOpenCloseMotion>().Close(false);
            pauseButton.GetComponent<EMOpenCloseMotion>().Close(false);
            stars.GetComponent<EMOpenCloseMotion>().Close(false);

            joustickMove.SetActive(false);
            joustickAim.SetActive(false);

            for (int i = 0; i < carControlls.Length; i++)
            {
                carControlls[i].SetActive(false);
            }
        }

        // With tutorial set, a second press still clears isPausePresed but leaves everything
        // hidden; the next press runs the pause half again.
        if(!isPausePresed && !tutorial)
        {
            mainMenuController.pausePanel.SetActive(false);
            vestBar.GetComponent<EMOpenCloseMotion>().Open(false);
            healthBar.GetComponent<EMOpenCloseMotion>().Open(false);
            Armor.GetComponent<EMOpenCloseMotion>().Open(false);
            MiniMap.GetComponent<EMOpenCloseMotion>().Open(false);
            pauseButton.GetComponent<EMOpenCloseMotion>().Open(false);
            stars.GetComponent<EMOpenCloseMotion>().Open(false);

            joustickMove.SetActive(true);
            joustickAim.SetActive(true);

            for (int i = 0; i < carControlls.Length; i++)
            {
                carControlls[i].SetActive(true);
            }
        }
    }
}
