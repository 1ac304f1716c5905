/*
 * Moves the player on foot from CF2Input's move and aim axes each frame, and tracks what its
 * trigger collider touches. Entering a car, territory, teleport place or income keeper stores that
 * object here or in GameManagerScript or TeleporterScript, and leaving it undoes part of that.
 * CarInteraction later uses selectedCar to hand control to the car: it disables the car's AI
 * drivers, enables CarController and CarSound, and parks this object inactive inside the car. The
 * PlayerHealth found in Start stops all movement once isDead is set.
 */
using UnityEngine;
using TrafficSystem;

namespace ControlFreak2.Demos.Characters
{
    /// <summary>
    /// The player on foot: walks with the move stick and faces the aim stick while it is held. Its
    /// triggers pick the car to take, the territory it stands in, the use-button place and the
    /// income keeper.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        [Header("Car")]
        public GameObject carButton;
        /// <summary>
        /// Set when a car trigger is entered. Leaving it hides the button but keeps this reference,
        /// so it holds the last car touched.
        /// </summary>
        public GameObject selectedCar;

        [Header("Territory")]
        public GameObject currentTerritory;

        [Header("Clothes")]
        public GameObject prisonCloth;
        public GameObject streetCloth;

        [Header("Variables")]
        public float Speed = 6f;
        public float rotationSpeed = 10f;
        /// <summary>
        /// Held between frames. It is not updated when neither stick is held, because Update
        /// returns before the rotation step.
        /// </summary>
        private Quaternion targetRotation;

        private Animator anim;
        private GameManagerScript gameManager;
        private TeleporterScript teleporter;
        private PlayerHealth playerHealth;

        void Awake()
        {
            anim = GetComponent<Animator>();
        }

        void Start()
        {
            gameManager = FindObjectOfType<GameManagerScript>();
            teleporter = FindObjectOfType<TeleporterScript>();
            playerHealth = FindObjectOfType<PlayerHealth>();
            // A nonzero saved tutorialCondition starts the player in street clothes; zero keeps
            // the prison clothes.
            if (PlayerPrefs.GetInt("tutorialCondition") != 0)
            {
                ChangeCloth();
            }
        }

        void Update()
        {
            // While dead, the animator is set to idle and no input is read.
            if (playerHealth != null && playerHealth.isDead)
            {
                anim.SetInteger("MoveState", 0);
                return;
            }

            Vector3 moveDir = new Vector3(CF2Input.GetAxis("Horizontal"), 0, CF2Input.GetAxis("Vertical"));
            Vector3 aimDir = new Vector3(CF2Input.GetAxis("AimHorizontal"), 0, CF2Input.GetAxis("AimVertical"));

            // A squared length of 0.01 is a stick length of 0.1, which serves as the dead zone.
            if (moveDir.sqrMagnitude > 0.01f)
            {
                // Only vectors longer than 1 are normalized: a full diagonal (1, 1) has squared
                // length 2 and becomes length 1. A half push keeps half speed but still plays
                // MoveState 2.
                if (moveDir.sqrMagnitude > 1)
                {
                    moveDir = moveDir.normalized;
                }
                anim.SetInteger("MoveState", 2);
                // At Speed 6 and a 0.02 s frame, a full push moves 0.12 units per frame.
                transform.position += moveDir * Speed * Time.deltaTime;
            }
            else
            {
                anim.SetInteger("MoveState", 0);
            }

            // The aim stick wins while it is held; otherwise the player faces where it walks.
            if (aimDir.sqrMagnitude > 0.01f)
            {
                targetRotation = Quaternion.LookRotation(aimDir);
            }
            else if (moveDir.sqrMagnitude > 0.01f)
            {
                targetRotation = Quaternion.LookRotation(moveDir);
            }
            else
            {
                return;
            }

            // The Lerp factor is rotationSpeed times deltaTime, so 10 at 0.02 s turns 20% of the
            // remaining angle each frame. A factor of 1 or more snaps straight to the target.
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }

        void OnTriggerEnter(Collider other)
        {
            // The checks below are independent, so one collider can match several of them.
            if (other.CompareTag("Vehicle") || other.CompareTag("ParkedCar") || other.CompareTag("UsedCar"))
            {
                selectedCar = other.gameObject;
                carButton.SetActive(true);
            }

            if (other.GetComponent<TerritoryScript>() != null)
            {
                currentTerritory = other.gameObject;
                gameManager.insideTerritory = true;
                // While gangWarStart is set, the selected territory is left as it is. Only
                // insideTerritory and currentTerritory follow the player.
                if (!gameManager.gangWarStart)
                {
                    gameManager.selctedTerritory = other.gameObject;
                }
            }

            // Teleport places are recognised by exact object name through IsTeleport.
            if (IsTeleport(other.name))
            {
                teleporter.currentTeleport = other.gameObject;
                teleporter.IconChange();
            }

            if (other.GetComponent<TerritoryIncomeCounter>() != null)
            {
                gameManager.incomeKepper = other.gameObject;
                // Entering an income keeper collects the profit at once.
                gameManager.TakeProfit();
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject == selectedCar)
            {
                carButton.SetActive(false);
            }

            // Leaving any other territory collider does not count as leaving the current
            // territory.
            if (other.gameObject == currentTerritory)
            {
                currentTerritory = null;
                gameManager.PlayerLeaveTerritory();
            }

            if (IsTeleport(other.name))
            {
                teleporter.closePanels();
            }
        }

        bool IsTeleport(string placeName)
        {
            return placeName == "HomeEnterance" || placeName == "HomeExit" || placeName == "PrisonExit" ||
                   placeName == "WeaponShopKeeper" || placeName == "FoodShopKeeper" ||
                   placeName == "EnterFoodShop" || placeName == "ExitFoodShop" ||
                   placeName == "EnterWeaponShop" || placeName == "ExitWeaponShop";
        }

        /// <summary>
        /// Called by CameraScript.EnterCar. The car takes the Player tag and its own controls; the
        /// player rides inside it, inactive, until CameraScript.Exitcar brings it back.
        /// </summary>
        public void CarInteraction()
        {
            // The car takes the Player tag, so lookups by that tag, such as Program's Screen, find
            // the car while the player rides.
            selectedCar.tag = "Player";

            // Either AI driver may be present, and each is disabled if found. ISMART's OnDisable
            // zeroes the car's velocity.
            ISMART driver = selectedCar.GetComponent<ISMART>();
            if (driver != null)
            {
                driver.enabled = false;
            }
            PoliceCar policeDriver = selectedCar.GetComponent<PoliceCar>();
            if (policeDriver != null)
            {
                policeDriver.enabled = false;
            }

            // selectedCar must have a CarController and a CarSound here; enabling CarSound starts
            // the engine sound.
            selectedCar.GetComponent<CarController>().enabled = true;
            selectedCar.GetComponent<CarSound>().enabled = true;

            // The animator is reset before deactivation, so the player is idle and not shooting
            // when it comes back.
            anim.SetInteger("MoveState", 0);
            anim.SetBool("Shooting", false);
            transform.parent = selectedCar.transform;
            // Parented at the car's origin, so the inactive player travels with the car.
            transform.localPosition = Vector3.zero;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Called when a gang war is won: the territory the player stands in becomes the player's.
        /// </summary>
        public void CheckCurrentTerritory()
        {
            if (currentTerritory != null)
            {
                TerritoryScript territory = currentTerritory.GetComponent<TerritoryScript>();
                // A territory whose spriteIndex is 1 is left unchanged.
                if (territory.spriteIndex != 1)
                {
                    territory.TerritoryStatus();
                }
            }
        }

        public void ChangeCloth()
        {
            prisonCloth.SetActive(false);
            streetCloth.SetActive(true);
        }
    }
}
