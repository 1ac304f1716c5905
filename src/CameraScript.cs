/*
 * Follows a target from a fixed offset, easing toward it in FixedUpdate, and follows AimTarget
 * instead while aiming. When no target is set, it keeps looking for a Player-tagged object.
 * CarButton toggles between EnterCar and Exitcar. Those methods reparent the spawner, map icon and
 * navigator between the car and permanentPlayer. They also swap the UI panels, change zoom and
 * smoothing, and make police and rival gang objects re-find the player.
 */
using ControlFreak2.Demos.Characters;
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    [Header("Targets")]
    public Transform targetTransform;
    public Transform AimTarget;
    public GameObject permanentPlayer;
    [Header("UI")]
    public GameObject characterUI;
    public GameObject carUI;
    [Header("PlayerElements")]
    public Transform Spawner;
    public Transform playerIcon;
    public Transform navigator;
    public bool insideCar;
    public bool isAiming;
    bool buttonPressed;
    public float smoothing;
    /// <summary>
    /// Taken once in Start and added to every follow position, so the framing keeps the starting
    /// distance to the target.
    /// </summary>
    Vector3 offset;

    void Start()
    {
        FindPlayer();
        // targetTransform must be set here, either by FindPlayer or in the Inspector.
        offset = transform.position - targetTransform.position;
    }

    void FixedUpdate()
    {
        if (targetTransform != null)
        {
            if (isAiming == false)
            {
                Vector3 targetCamPos = targetTransform.position + offset;
                // In FixedUpdate, Time.deltaTime is the fixed step. With smoothing 5 and a 0.02 s
                // step, t is 0.1. Because the lerp starts 0.4 above the current height, the camera
                // settles 3.6 above the target's height plus offset. With smoothing 20, it settles
                // 0.6 above.
                transform.position = Vector3.Lerp(new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z),
                                                  targetCamPos, smoothing * Time.deltaTime);
            }

            // This branch has no height bias, and AimTarget must be assigned whenever isAiming is
            // true.
            if (isAiming == true)
            {
                Vector3 targetCamPosAim = AimTarget.position + offset;
                transform.position = Vector3.Lerp(new Vector3(transform.position.x, transform.position.y, transform.position.z),
                                                  targetCamPosAim, smoothing * Time.deltaTime);
            }
        }

        else
        {
            // Retries the tag lookup on each fixed step until a Player-tagged object exists.
            FindPlayer();
        }
    }

    /// <summary>
    /// Snaps over the target horizontally, keeps the current height and skips smoothing.
    /// </summary>
    public void SetCameraPosition()
    {
        Vector3 temp = targetTransform.position;
        temp.y = transform.position.y;
        transform.position = temp;
    }

    public void FindPlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            targetTransform = player.transform;
        }
    }

    public void CarButton()
    {
        // Entering happens only on a press that turns buttonPressed on while on foot. Exiting
        // happens only on a press that turns it off while in a car.
        buttonPressed = !buttonPressed;
        if (insideCar && buttonPressed == false)
        {
            Exitcar();
        }

        if (!insideCar && buttonPressed == true)
        {
            EnterCar();
        }
    }

    public void EnterCar()
    {
        insideCar = true;
        Spawner.parent = targetTransform.GetComponent<PlayerController>().selectedCar.transform;
        playerIcon.parent = targetTransform.GetComponent<PlayerController>().selectedCar.transform;
        // The icon's rotation is reset to 90 degrees about x, relative to its new parent.
        playerIcon.localRotation = Quaternion.Euler(90, 0, 0);                                            
        navigator.parent = targetTransform.GetComponent<PlayerController>().selectedCar.transform;
        navigator.localPosition = new Vector3(0, 3.5f, 0);
        // CarInteraction runs before the tag lookup, so the new target is whichever object carries
        // the Player tag after that call.
        targetTransform.GetComponent<PlayerController>().CarInteraction();
        targetTransform = GameObject.FindGameObjectWithTag("Player").transform;
        characterUI.SetActive(false);
        carUI.SetActive(true);
        // Driving uses a wider view than walking (15 against 10) and faster smoothing (20 against
        // 5).
        GetComponent<Camera>().orthographicSize = 15;
        smoothing = 20;
        MethodFindPlayer();

    }

    public void Exitcar()
    {
        insideCar = false;
        // targetTransform is still the car at this point, so its sound and driving are switched
        // off before the target moves back to permanentPlayer.
        targetTransform.GetComponent<CarSound>().enabled = false;
        targetTransform.GetComponent<TrafficSystem.CarController>().enabled = false;
        permanentPlayer.SetActive(true);
        Spawner.parent = permanentPlayer.transform;
        playerIcon.parent = permanentPlayer.transform;
        playerIcon.localRotation = Quaternion.Euler(90, 0, 0);
        navigator.parent = permanentPlayer.transform;
        navigator.localPosition = new Vector3(0, 4, 0);
        targetTransform = permanentPlayer.transform;
        permanentPlayer.transform.parent = null;
        carUI.SetActive(false);
        characterUI.SetActive(true);
        // This reads permanentPlayer's PlayerController, whose selectedCar must still be set.
        targetTransform.GetComponent<PlayerController>().selectedCar.tag = "UsedCar";
        targetTransform.GetComponent<PlayerController>().selectedCar = null;
        MethodFindPlayer();
        GetComponent<Camera>().orthographicSize = 10;
        smoothing = 5;

    }

    /// <summary>
    /// Every Police and RivalGang tagged object needs the matching component for its FindPlayer
    /// call.
    /// </summary>
    void MethodFindPlayer()
    {
        GameObject[] police;
        police = GameObject.FindGameObjectsWithTag("Police");
        foreach (GameObject newObject in police)
        {
            newObject.GetComponent<LawEnforcement>().FindPlayer();
        }

        GameObject[] rivalGang;
        rivalGang = GameObject.FindGameObjectsWithTag("RivalGang");
        foreach (GameObject newObject in rivalGang)
        {
            newObject.GetComponent<RivalGangScript>().FindPlayer();
        }
    }

    /// <summary>
    /// Unlike Exitcar, this leaves car sound on, skips the UI swap and the enemy update, and hides
    /// the car button. It also clears buttonPressed, so the next CarButton press enters a car.
    /// </summary>
    public void ForcePlayerExitCar()
    {
        insideCar = false;
        targetTransform.GetComponent<TrafficSystem.CarController>().enabled = false;
        permanentPlayer.SetActive(true);
        Spawner.parent = permanentPlayer.transform;
        playerIcon.parent = permanentPlayer.transform;
        playerIcon.localRotation = Quaternion.Euler(90, 0, 0);
        navigator.parent = permanentPlayer.transform;
        navigator.localPosition = new Vector3(0, 4, 0);
        targetTransform = permanentPlayer.transform;
        permanentPlayer.transform.parent = null;
        targetTransform.GetComponent<PlayerController>().selectedCar.tag = "UsedCar";
        targetTransform.GetComponent<PlayerController>().selectedCar = null;
        targetTransform.GetComponent<PlayerController>().carButton.SetActive(false);
        buttonPressed = false;
        GetComponent<Camera>().orthographicSize = 10;
        smoothing = 5;
    }

}
