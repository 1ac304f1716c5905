/*
 * Shared damage and death handling for cars and people, chosen by tag: Vehicle, Player, UsedCar
 * and PoliceCar act as cars, and Pedestrian, Police and RivalGang act as people. Callers invoke
 * Damage, which subtracts damageDealing while health is positive, or zero healthPoints first for
 * an instant kill; triggers also react to fast vehicle colliders and water. A car hit shows smoke,
 * and at zero health StartFire shows fire, runs the tag's destroy path after 2 seconds and
 * explodes, zeroing every Health nearby. A person hit shows a fading health icon; at zero it
 * counts the kill, plays the death and hands off to the tag's own script.
 */
using System.Collections;
using System.Collections.Generic;
using TrafficSystem;
using UnityEngine;
using ControlFreak2.Demos.Characters;

public class Health : MonoBehaviour
{
    #region Attributes  
    //HEADER HEALTH
    [Header("Health Conditions")]
    public float healthPoints = default;
    public float disableTimer = default;
    public float damageDealing = default;
    //HEADER CAR
    [Header("Car Effects")]
    public GameObject smoke = default;
    public GameObject fire = default;
    public GameObject explosion = default;
    public GameObject waterSplash = default;
    //HEADER I GOT BOOM BABY
    [Header("People Effects")]
    public GameObject dropPickUpWeapon = default;
    public GameObject peopleMesh = default;
    public GameObject blood = default;
    private CameraScript costumCamera = default;
    private ScoreManager scoreManager = default;
    private PlayerController playerController;
    //HEADER BOOLEANS
    [Header("Booleans")]
    private bool isDestroyed = false;
    private bool deathCause = false;
    private bool coroutineStarted = false;
    //HEADER MAX SPAWNED
    [Header("Max Spawned")]
    [SerializeField] private SpriteRenderer content = default;
    [SerializeField] private ParticleSystem particle = default;
    [SerializeField] private Color fullColor = default;
    [SerializeField] private Color lowColor = default;

    #endregion Attributes
    //START METHOD

    private void Start()
    {
        scoreManager = FindObjectOfType<ScoreManager>();
        costumCamera = FindObjectOfType<CameraScript>();
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("VehicleCollider"))
        {
            if (gameObject.tag == "Pedestrian" || gameObject.tag == "Police" || gameObject.tag == "RivalGang")
            {
                // Speed is refreshed before it is read. Above 3 the person's own script handles
                // the ramming; above 25 RammingPedestrians also kills outright, so both run on
                // very fast hits.
                other.GetComponent<CollisionDetectionScript>().CheckCurrentSpeed();
                if (other.GetComponent<CollisionDetectionScript>().speed > 3)
                {
                    if(gameObject.tag == "Pedestrian")
                        GetComponent<Pedestrian>().RammedByCar();
                    if (gameObject.tag == "Police")
                        GetComponent<LawEnforcement>().RammedByCar();
                    if (gameObject.tag == "RivalGang")
                        GetComponent<RivalGangScript>().RammedByCar();
                }
                if (other.GetComponent<CollisionDetectionScript>().speed > 25)
                {
                    RammingPedestrians();
                }
            }
        }

    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Water"))
        {
            if (gameObject.tag == "Vehicle" || gameObject.tag == "Player" ||
               gameObject.tag == "UsedCar" || gameObject.tag == "PoliceCar")
            {
                VehicleGetIntoTheWater();
                if (gameObject.tag == "UsedCar")
                {
                    // includeInactive true finds the controller even on an inactive object; the
                    // button is hidden only when this car is the selected one.
                    playerController = FindObjectOfType<PlayerController>(true);
                    if (ReferenceEquals(gameObject, playerController.selectedCar))
                        playerController.carButton.SetActive(false);
                }
            }
        }    
    }

    //Ramming by car    
    public void RammingPedestrians()
    {
        // Disabling the mesh collider and zeroing health before Damage sends this person straight
        // to the death branch.
        peopleMesh.GetComponent<CapsuleCollider>().enabled = false;
        healthPoints = 0;
        GetComponent<Animator>().SetInteger("DeathCause",2);
        Damage();
    }

    //DAMAGE
    public void Damage()
    {
        /**************
        Damage CAR
        ***************/
    if (gameObject.tag == "Vehicle" || gameObject.tag == "Player" ||
    gameObject.tag == "UsedCar" || gameObject.tag == "PoliceCar")
        {
            //HEALTH INDICATOR
            if (healthPoints > 0)
            {
                VehicleHealthIndicator();

            }
            //FIRE-DEATH
            if (healthPoints <= 0 && !isDestroyed)
            {
                isDestroyed = true;
                StartCoroutine(StartFire());
            }
        }
        /*************
        Damage PEOPLE
        **************/
        //PEDESTRIAN
        if (gameObject.tag == "Pedestrian")
        {
            //HEALTH INDICATOR
            if (healthPoints > 0)
            {
                PeopleHealthIndicator();
                GetComponent<Pedestrian>().runAway = true;

            }
            //DEATH METHOD
            if (healthPoints <= 0)
            {
                //ACHIVEMENTS
                GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_ACTA", 1);



                scoreManager.AddKillToTotal();
                PeopleDeathMethod();
                TrafficSystemManager tsc = FindObjectOfType<TrafficSystemManager>();
                GetComponent<Pedestrian>().DeathTimer = 10f;
                GetComponent<Pedestrian>().DestroyPedestrian(tsc); 
                if (!deathCause)
                    tsc.AddKillsToCounter();
            }
        }
        //POLICE
        if (gameObject.tag == "Police")
        {
            //HEALTH INDICATOR
            if (healthPoints > 0)
            {
                PeopleHealthIndicator();
            }
            //DEATH METHOD
            if (healthPoints <= 0)
            {
                //ACHIVEMENTS
                GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_COCHINAZOS", 1);



                scoreManager.AddKillToTotal();
                PeopleDeathMethod();
                // DropPickUpItem replaces its field with the spawned copy.
                DropPickUpItem();
                TrafficSystemManager tsc = FindObjectOfType<TrafficSystemManager>();
                GetComponent<LawEnforcement>().DeathTimer = 10f;
                GetComponent<LawEnforcement>().DestroyLawEnforcers();
                if (!deathCause)
                    tsc.AddKillsToCounter();
            }
        }
        //RIVAL GANG
        if (gameObject.tag == "RivalGang")
        {
            //HEALTH INDICATOR
            if (healthPoints > 0)
            {
                PeopleHealthIndicator();
                // Wounding one rival gangster marks every RivalGang-tagged object as Attacked, so
                // each must carry RivalGangScript.
                GameObject[] rivalGang = GameObject.FindGameObjectsWithTag("RivalGang");
                foreach (GameObject rivalGangs in rivalGang)
                {
                    rivalGangs.GetComponent<RivalGangScript>().Attacked = true;
                }
            }
            //DEATH METHOD
            if (healthPoints <= 0)
            {
                //ACHIVEMENTS
                GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_TERROR", 1);


                scoreManager.AddKillToTotal();
                PeopleDeathMethod();
                GetComponent<RivalGangScript>().DropPickUpItem();
                GameManagerScript gameManager = FindObjectOfType<GameManagerScript>();
                gameManager.CheckIfCanAddKills();
                GetComponent<RivalGangScript>().DeathTimer = 10f;
                TrafficSystemManager tsc = FindObjectOfType<TrafficSystemManager>();
                GetComponent<RivalGangScript>().DestroyGangster(tsc);
            }
        }
    }

    //WATER METHODS
    private void VehicleGetIntoTheWater()
    {
        //PLAYER
        if (CompareTag("Player") && !isDestroyed)
        {
            // Setting isDestroyed also keeps a later zero-health Damage from starting StartFire
            // for this car; smoke and the sphere collider are turned off on every call.
            isDestroyed = true;
            PlayerDieInCar();
            //WATER EFFECT
            StartCoroutine(DelayWaterSplash());
        }
        //OTHERS
        if (!CompareTag("Player") && !isDestroyed)
        {
             StartCoroutine(DelayWaterSplash());
            //DESTROY
            Destroy(gameObject,2f);
        }
        //EFFECTS
        smoke.SetActive(false);
        //COLLIDER SPHERE
        GetComponent<SphereCollider>().enabled = false;
    }
    //PLAYER DIE METHODS
    void PlayerDieInCar()
    {
        // Stops driving, kills the player through PlayerHealth and removes the car after 5
        // seconds; after 0.3 seconds DelayZeroVelocity stops the body and makes it kinematic.
        GetComponent<CarController>().DisableWheels();
        GetComponent<CarController>().enabled = false;
        PlayerHealth ph = FindObjectOfType<PlayerHealth>();
        ph.DeathMethod();
        Destroy(gameObject, 5f);
        StartCoroutine(DelayZeroVelocity());
    }
    /// <summary>
    /// Each destroy path reports one step of the same driving achievement and hides the player's
    /// car button when this car is the selected one. A used car is stopped and removed after 5
    /// seconds, while traffic and police cars go to their own destroy routines with a 10-second
    /// DeathTimer.
    /// </summary>
    private void DestroyUsedCar()
    {
        //ACHIVEMENTS
        GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_DRIVE1", 1);
        playerController = FindObjectOfType<PlayerController>(true);
        if (playerController.selectedCar != null && ReferenceEquals(gameObject, playerController.selectedCar))
        {
            playerController.carButton.SetActive(false);
        }
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<CarController>().DisableWheels();
        GetComponent<CarController>().enabled = false;
        //DESTROY
        Destroy(gameObject, 5f);
    }
    private void DestroyVehicle()
    {
        //ACHIVEMENTS
        GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_DRIVE1", 1);
        playerController = FindObjectOfType<PlayerController>(true);
        if (playerController.selectedCar != null && ReferenceEquals(gameObject, playerController.selectedCar))
        {
            playerController.carButton.SetActive(false);
        }
        TrafficSystemManager tsc = FindObjectOfType<TrafficSystemManager>();
        GetComponent<ISMART>().DeathTimer = 10f;
        GetComponent<ISMART>().DestroyVehicle(tsc);
        GetComponent<ISMART>().enabled = false;
        if (!deathCause)
            tsc.AddKillsToCounter();
    }
    private void DestroyPoliceVehicle()
    {
        //ACHIVEMENTS
        GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_DRIVE1", 1);
        playerController = FindObjectOfType<PlayerController>(true);
        if (playerController.selectedCar != null && ReferenceEquals(gameObject, playerController.selectedCar))
        {
            playerController.carButton.SetActive(false);
        }
        TrafficSystemManager tsc = FindObjectOfType<TrafficSystemManager>();
        GetComponent<PoliceCar>().DeathTimer = 10f;
        GetComponent<PoliceCar>().DestroyVehicle(tsc);
        // Police car kills are always counted, while traffic car kills count only when deathCause
        // is false.
        tsc.AddKillsToCounter();
    }
    //INDICATORS
    private void VehicleHealthIndicator()
    {
        healthPoints -= damageDealing;
        smoke.SetActive(true);
        // Both Lerp calls clamp their factor to 0..1, so the smoke changes only below 1 health.
        // Example: 0.25 health gives start size 0.75 and a colour a quarter of the way from
        // lowColor to fullColor; at 1 or more, size is 0 and colour is fullColor.
        particle.startColor = Color.Lerp(lowColor, fullColor, healthPoints);
        particle.startSize = Mathf.Lerp(1f, 0f, healthPoints);
    }

    private void DeactivateVechicle()
    {
        //EXPLOSION
        spawnExplosion();
        //COLLIDER
        GetComponent<SphereCollider>().enabled = false;
    }
    
    //PEOPLE METHODS
    void PeopleDeathMethod()
    {
        //CONFIGURATIONS
        peopleMesh.GetComponent<CapsuleCollider>().enabled = false;
        // The blood field is replaced by the spawned copy; a kinematic body with its colliders off
        // stays where it fell.
        content.gameObject.SetActive(false); 
        blood =  Instantiate(blood, new Vector3(gameObject.transform.position.x, 0.1f, 
            gameObject.transform.position.z), gameObject.transform.rotation);
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<Animator>().SetBool("Death", true);
    }
    private void PeopleHealthIndicator()
    {
        healthPoints -= damageDealing;
        content.gameObject.SetActive(true);
        content.color = Color.Lerp(lowColor, fullColor, healthPoints);
        // Each hit resets the 3-second icon timer, and coroutineStarted lets only one
        // HideHealthIcon loop run.
        disableTimer = 3f;

        if(!coroutineStarted)
        {
            coroutineStarted = true;
            StartCoroutine(HideHealthIcon());
        }
    }
    public void DropPickUpItem()
    {
        dropPickUpWeapon = Instantiate(dropPickUpWeapon, new Vector3(gameObject.transform.position.x,
             2, gameObject.transform.position.z), Quaternion.Euler(0,0,0));
 
    }


    //SPAWN VEHICLE EXPLOSION
    public void spawnExplosion()
    {
        // Same blast as Grenade.Explode with a fixed radius of 5. Nearby cars with Health are
        // zeroed and start their own fire, so explosions can chain; this car's own collider may
        // fall inside the sphere, but isDestroyed stops it from burning again.
        FindObjectOfType<CameraShake>().ShakeCamera();
        explosion = Instantiate(explosion, gameObject.transform.position,
        Quaternion.Euler(90, 0, -180));
        float radius = 5f;
        //EXPLOSION EFFECT
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
        foreach (Collider nearbyObject in colliders)
        {
            //GANGSTER WAVE
            if (nearbyObject.CompareTag("WaveRivalGang"))
            {
                GangsterWaveAI wave = nearbyObject.GetComponent<GangsterWaveAI>();
                if (wave != null)
                {
                    wave.health = 0f;
                    wave.DestroyGangster();
                }
            }
            //RANDOM CARS
            if (nearbyObject.tag != "WaveRivalGang")
            {
                Health health = nearbyObject.GetComponent<Health>();
                if (health != null)
                {
                    health.healthPoints = 0;
                    health.Damage();
                }
            }
            //PLAYER
            if (nearbyObject.CompareTag("Player"))
            {
                // Armor is checked before it is reduced, so one blast takes 30 from either armor
                // or health, never both.
                PlayerHealth playerHealth = FindObjectOfType<PlayerHealth>();
            //ARMOR VEST VALUES CHANGES
            if (playerHealth.ArmorVest.value <= 0)
            {
                    playerHealth.HealthBar.value -= 30;
            }

            if (playerHealth.ArmorVest.value > 0)
            {
                    playerHealth.ArmorVest.value -= 30;
            }
                playerHealth.Damage();

            }
        }
    }

    //COROUTINES
    private IEnumerator DelayZeroVelocity()
    {
        yield return new WaitForSeconds(0.3f);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().isKinematic = true;
    }
    private IEnumerator DelayWaterSplash()
    {
        // The splash appears at y = -2.55 under the car's x and z, and the field is replaced by
        // the spawned copy.
        yield return new WaitForSeconds(0.3f);
        waterSplash = Instantiate(waterSplash, new Vector3(gameObject.transform.position.x,
            -2.55f, gameObject.transform.position.z), Quaternion.Euler(90, 0, 0));
    }
    public IEnumerator StartFire()
    {
        //FIRE EFFECT
        yield return new WaitForSeconds(0);
        // The zero wait still yields before the effects; the 2-second wait below passes before the
        // tag's destroy path runs.
        fire.SetActive(true);
        smoke.SetActive(false);
        //WAIT
        yield return new WaitForSeconds(2);
        //KILL
        if (CompareTag("Player"))
        {
            PlayerDieInCar();
        }
        if (CompareTag("UsedCar"))
        {
            DestroyUsedCar();
        }
        if (CompareTag("Vehicle"))
        {
            DestroyVehicle();
        }
        if (CompareTag("PoliceCar"))
        {
            DestroyPoliceVehicle();
        }
        // The explosion and collider shutdown follow the destroy path for every car tag.
        DeactivateVechicle();
    }

    /// <summary>
    /// Counts down once per second; a hit during the countdown resets disableTimer, so the icon
    /// hides three ticks after the last hit.
    /// </summary>
    private IEnumerator HideHealthIcon()
    {
        while (disableTimer > 0)
        {
            yield return new WaitForSeconds(1.0f);
            disableTimer--;

            if (disableTimer <= 0)
            {
                content.gameObject.SetActive(false);
                coroutineStarted = false;
            }
        }
    }
}
