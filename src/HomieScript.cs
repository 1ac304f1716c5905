/*
 * Runs a companion character's tutorial as a state machine keyed on dialogCondition, which picks
 * the dialog coroutine to start when the object named "Player" enters its trigger. Start rebuilds
 * that stage from the saved "tutorialCondition" preference. The coroutines change the text bubble,
 * switch the joysticks, the shop and pause-menu tutorial flags and the navigator, and move
 * dialogCondition forward. Progress is saved to PlayerPrefs at set points (1, 4 and 5), so a
 * reload resumes near the same step. While dialogCondition is 2, Update walks the character toward
 * targetPosition[1], and touching a "Vehicle" resets it to home at stage 3.
 */
using UnityEngine;
using ControlFreak2;
using System.Collections;
using ControlFreak2.Demos.Characters;
using TMPro;

public class HomieScript : MonoBehaviour
{

    [Header("GameObjects")]
    [SerializeField] public GameObject joustickMove;
    [SerializeField] public GameObject joustickAim;
    [SerializeField] public GameObject pauseButton;
    [SerializeField] public GameObject navigator;
    [SerializeField] public GameObject home;
    [SerializeField] public GameObject textMeshPro;
    [SerializeField] public GameObject textBubble;
    [SerializeField] public GameObject fence;
    [SerializeField] public GameObject star;
    [SerializeField] public GameObject cash;
    [SerializeField] public GameObject[] gangWayPoints;

    [Header("Variables")]
    bool AlreadyActivated;

    /// <summary>
    /// Selects which dialog OnTriggerEnter starts (0, 1 and 3 to 6), and 2 makes Update walk the
    /// character; values outside these, such as 7, start no dialog.
    /// </summary>
    public int dialogCondition;
    /// <summary>
    /// Index into targetPosition that Rotate turns toward: 0 after EnterCar, 1 during the walk that
    /// EndConversation starts.
    /// </summary>
    int targetIndex;

    public float Speed;
    public float rotationSpeed;

    public int tutorialCondition;
    bool isBlinked;

    [Header("MSC")]
    public Transform[] targetPosition;
    Animator anim;
    TextMeshPro m_textMeshPro;
    InterfaceManager interfaceManager;
    MainMenuController mainMenuController;
    ShopScript shopScript;

    void Start()
    {
        m_textMeshPro = textMeshPro.GetComponent<TextMeshPro>();
        anim = GetComponent<Animator>();
        interfaceManager = FindObjectOfType<InterfaceManager>();
        shopScript = FindObjectOfType<ShopScript>();
        mainMenuController = FindObjectOfType<MainMenuController>();
        // GetInt returns 0 when the key was never saved, so a first run starts the tutorial from
        // the beginning. Each saved value maps to a dialog stage, e.g. saved 4 (from
        // TerritoryTaken) gives stage 5, so Text_6 plays on the next approach.
        tutorialCondition = PlayerPrefs.GetInt("tutorialCondition");
        if (tutorialCondition == 0)
        {
            dialogCondition = 0;
        }
        if (tutorialCondition == 1)
        {
            dialogCondition = 3;
        }
        if (tutorialCondition == 2)
        {
            dialogCondition = 4;
            navigator.GetComponent<NavigationPointerScript>().Index = 2;
        }
        // Stage 7 matches no branch in OnTriggerEnter, so at this saved value entering the trigger
        // only shows the bubble.
        if (tutorialCondition == 3)
        {
            dialogCondition = 7;
        }
        if (tutorialCondition == 4)
        {
            dialogCondition = 5;
        }
        if (tutorialCondition == 5)
        {
            dialogCondition = 6;
        }
        // Any resumed tutorial skips the opening walk: the pause button is shown and the character
        // is placed back at home.
        if (tutorialCondition != 0)
        {
            pauseButton.SetActive(true);
            EnterCar();
        }
    }

    void Update()
    {
        // Only stage 2 moves the character each frame; the walk ends when a Vehicle trigger calls
        // EnterCar and sets stage 3.
        if (dialogCondition == 2)
        {
            Movement();
            Rotate();
        }
    }

    public void OnTriggerStay(Collider col)
    {
        // Keeps the character turning toward targetPosition[targetIndex] for as long as the player
        // stays inside the trigger.
        if (col.name == "Player")
            Rotate();
    }

    public void OnTriggerEnter(Collider col)
    {
        // Matches the player by object name, not by tag, so a renamed player object starts no
        // dialog.
        if (col.name == "Player")
        {
            textBubble.GetComponent<Animator>().SetTrigger("Appear");

            if (dialogCondition == 0)
            {
                joustickMove.SetActive(false);
                joustickAim.SetActive(false);
                StartCoroutine(Text_1());
            }

            if (dialogCondition == 1)
                StartCoroutine(Text_2());

            if (dialogCondition == 3)
            {
                StartCoroutine(Text_4());
                DeActivatePoints();
            }

            if (dialogCondition == 4)
            {
                StartCoroutine(Text_8());
                DeActivatePoints();
            }

            if (dialogCondition == 5)
            {
                StartCoroutine(Text_6());
            }

            if (dialogCondition == 6)
                StartCoroutine(Text_7());
        }

        // Checked after the Player branch, so the dialog for the old stage is started before the
        // stage becomes 3.
        if (col.CompareTag("Vehicle"))
        {
            EnterCar();
            dialogCondition = 3;
        }
    }

    void EnterCar()
    {
        // Puts the character back at home with a fixed yaw and idle MoveState 0, and resets
        // targetIndex so Rotate faces entry 0 again.
        transform.position = new Vector3(home.transform.position.x, home.transform.position.y, home.transform.position.z);
        transform.rotation = Quaternion.Euler(0, 164, 0);
        textBubble.transform.position = new Vector3(-901, 7, 8);
        targetIndex = 0;
        anim.SetInteger("MoveState", 0);
    }

    public void OnTriggerExit(Collider col)
    {
       if (col.name == "Player")
       {
            textBubble.GetComponent<Animator>().SetTrigger("Disappear");
       }
    }

    public void Rotate()
    {
        // The direction is normalized, so only the bearing to the target counts and not its
        // distance.
        Vector3 _direction = (targetPosition[targetIndex].position - transform.position).normalized; 

        Quaternion _turn = Quaternion.LookRotation(_direction);

        _turn.x = 0;
        _turn.z = 0;

        // The blend factor is a per-frame fraction: with rotationSpeed 5 at 60 fps it is about
        // 0.083, so each frame closes roughly 8% of the remaining turn.
        transform.rotation = Quaternion.Lerp(transform.rotation, _turn, rotationSpeed * Time.deltaTime);
    }

    public void Movement()
    {
        anim.SetInteger("MoveState", 2);
        transform.position += transform.forward * Time.deltaTime * Speed;
    }

    /// <summary>
    /// Saves 4 before changing the stage, so a reload lands on stage 5 and the navigator points at
    /// index 0 again.
    /// </summary>
    public void TerritoryTaken()
    {
        PlayerPrefs.SetInt("tutorialCondition", 4);
        dialogCondition = 5;
        navigator.GetComponent<NavigationPointerScript>().Index = 0;
        navigator.SetActive(true);
    }

    public void DeActivatePoints()
    {
        foreach(GameObject b in gangWayPoints)
            b.SetActive(false);
    }

    public void ActivatePickUos()
    {
        // Once set, later calls from Text_1 do nothing, even if the player re-enters at stage 0.
        if (!AlreadyActivated)
        {
            star.SetActive(true);
            cash.SetActive(true);
            AlreadyActivated = true;
        }
    }

    void DisableControllers()
    {
        joustickMove.SetActive(false);
        joustickAim.SetActive(false);
    }

    /// <summary>
    /// The joysticks switched off in OnTriggerEnter come back after 3 seconds, together with the
    /// pickups.
    /// </summary>
    IEnumerator Text_1()
    {
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Now pick up\nmoney and star");

        joustickMove.SetActive(true);
        joustickAim.SetActive(true);
        ActivatePickUos();
    }

    IEnumerator Text_2()
    {
        // A zero wait still yields, so the rest of the coroutine runs on a later frame, not inside
        // the trigger callback.
        yield return new WaitForSeconds(0);
        DisableControllers();
        m_textMeshPro.SetText("you can also \nbribe police\nin shop menu");

        yield return new WaitForSeconds(3);
        m_textMeshPro.SetText("press menu button\nin left top corner\nof the screen");
        interfaceManager.tutorial = true;
        mainMenuController.tutorial = true;
        shopScript.tutorialPart_1 = true;
        pauseButton.SetActive(true);
        // Sets the shop and menu tutorial flags and then pulses the pause button, guiding the
        // player into the shop.
        interfaceManager.pauseButton.GetComponent<EMSimpleMotion>().PlayMotion();
        shopScript.CheckIfCanHighLightShopButton();
        DeActivatePoints();
    }

    /// <summary>
    /// Nothing in this class starts this coroutine. It clears the first shop-tutorial flags and,
    /// about 3 seconds later, starts EndConversation, which begins the walk.
    /// </summary>
    public IEnumerator Text_3()
    {
        interfaceManager.tutorial = false;
        yield return new WaitForSeconds(0);
        shopScript.tutorialPart_1 = false;
        m_textMeshPro.SetText("Good\nwe lost them");

        yield return new WaitForSeconds(3);
        m_textMeshPro.SetText("Time to go home\nyou will drive");

        StartCoroutine(EndConversation());
    }

    /// <summary>
    /// Saves location and stage 1 first, so quitting during the 15 seconds of lines still resumes
    /// at stage 3.
    /// </summary>
    public IEnumerator Text_4()
    {
        yield return new WaitForSeconds(0);
        PlayerPrefs.SetString("playerLocation", "Home");
        PlayerPrefs.SetInt("tutorialCondition", 1);
        DisableControllers();

        m_textMeshPro.SetText("Welcome home\nhomie");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("You see\neverything\nchanges since you\nbeen in jail");
        targetPosition[0].GetComponent<PlayerController>().ChangeCloth();
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Our rivals take\ncontrol of our city");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Time to return\nwhat belong to us");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Take one weapon\nin the store\nfor free");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Choose wisely");
        shopScript.tutorialPart_2 = true;

        interfaceManager.tutorial = true;
        mainMenuController.tutorial = false;
        // Resets the motion before playing it so the pulse restarts, since Text_2 may already have
        // played it.
        interfaceManager.pauseButton.GetComponent<EMSimpleMotion>().Reset();
        interfaceManager.pauseButton.GetComponent<EMSimpleMotion>().PlayMotion();

        shopScript.CheckIfCanHighLightShopButton();
    }

    /// <summary>
    /// Nothing in this class starts it. It ends the weapon-shop step, sets stage 4 (whose re-entry
    /// only repeats Text_8), and gives the joysticks back after about 6 seconds.
    /// </summary>
    public IEnumerator Text_5()
    {
        interfaceManager.tutorial = false;
        shopScript.tutorialPart_2 = false;
        yield return new WaitForSeconds(0);
        navigator.GetComponent<NavigationPointerScript>().Index = 2;

        dialogCondition = 4;
        m_textMeshPro.SetText("Good!\nTo start gang war");

        yield return new WaitForSeconds(3);
        m_textMeshPro.SetText("you need to kill\n4 rivals on\ntheir territory");

        yield return new WaitForSeconds(3);
        m_textMeshPro.SetText("Go and\nFight back\nour neighborhood");

        joustickMove.SetActive(true);
        joustickAim.SetActive(true);
    }

    public IEnumerator Text_8()
    {
        yield return new WaitForSeconds(0);
        m_textMeshPro.SetText("Fight back\nour neighborhood");
    }

    /// <summary>
    /// Locks the controls for about 12 seconds of lines before the final release.
    /// </summary>
    public IEnumerator Text_6()
    {
        yield return new WaitForSeconds(0);
        DisableControllers();

        m_textMeshPro.SetText("Good Job!");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Each territory \nwill bring \nyou income");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Do not\nforget collect\n it regulary");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Now you are\nfree to take\n control of \nentire city");
        yield return new WaitForSeconds(3);

        m_textMeshPro.SetText("Good luck Bro");

        // Brings back the gang waypoints hidden by DeActivatePoints during the earlier stages.
        foreach (GameObject b in gangWayPoints)
            b.SetActive(true);

        navigator.GetComponent<NavigationPointerScript>().DeActivateWayPoints();
        joustickMove.SetActive(true);
        joustickAim.SetActive(true);
        dialogCondition = 6;
        // Saved 5 maps back to stage 6 in Start, so later visits only show the greeting from
        // Text_7.
        PlayerPrefs.SetInt("tutorialCondition", 5);
    }

    public IEnumerator Text_7()
    {
        yield return new WaitForSeconds(0);
        m_textMeshPro.SetText("Welcome back Bro!");
    }

    /// <summary>
    /// Waits 3 seconds after the last line of Text_3, then opens the fence and enables the
    /// navigator and controls.
    /// </summary>
    IEnumerator EndConversation()
    {
        yield return new WaitForSeconds(3);

        fence.GetComponent<Animation>().Play("FanceAnimation");
        navigator.SetActive(true);
        joustickMove.SetActive(true);
        joustickAim.SetActive(true);

        // Setting targetIndex 1 and stage 2 together starts Update's walk toward the second
        // target.
        targetIndex = 1;
        dialogCondition = 2;

        navigator.GetComponent<NavigationPointerScript>().Index = 0;
    }
}
