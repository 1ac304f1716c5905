/*
 * Drives one enemy gangster in the gang-war waves: on start it picks a random weapon type, shows
 * that weapon and fills a private pool of inactive bullets parented to itself. While alive it
 * heads toward the object tagged Player each frame, bending its heading away from obstacles found
 * by three forward rays, and sets the animator's idle, running and shooting states by distance.
 * StartBullet fires the next free pooled bullet. DestroyGangster applies a hit and shows a fading
 * health icon through HideHealthIcon. On the first lethal hit it plays the death, drops blood and
 * a weapon pickup, and tells GangsterWaveSpawner that one enemy is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GangsterWaveAI : MonoBehaviour
{
    #region Attributes
    //HEADER FIREPOINTS
    [Header("FirePints")]
    public Transform[] firePoint = default;
    //HEADER BULLETS
    [Header("Bullets")]
    public GameObject[] bullet = default;
    //HEADER WEAPONS
    [Header("Weapons")]
    public GameObject[] Weapon = default;
    //HEADER PICK UPS
    [Header("PickUps")]
    public GameObject[] dropPickUpWeapon = default;
    //HEADER MUZZLEFLARE
    [Header("Muzzleflare")]
    public GameObject[] muzzleflare = default;
    //HEADER BODY
    [Header("Body")]
    public GameObject peopleMesh = default;
    //HEADER MSC
    [Header("MSC")]
    public Transform target = default;
    public GameObject blood = default;
    //REFERENCES
    private Animator anim = default;
    //HEADER VARIABLES
    [Header("Variables")]
    public float Speed = default;
    public float rotationSpeed = default;
    public float bulletSpeed = default;
    public float health = default;
    public float disableTimer = default;
    public float raySize = default;
    public bool isDead = false;
    /// <summary>
    /// When true, Update turns the gangster away from its target, runs at speed 15, stops shooting
    /// and requests its destruction.
    /// </summary>
    public bool runAway = false;
    /// <summary>
    /// Guards HideHealthIcon so repeated hits reuse one running countdown instead of starting
    /// another.
    /// </summary>
    private bool coroutineStarted = false;
    public float damageDealing = default;
    /// <summary>
    /// Index into Weapon, bullet, firePoint, muzzleflare and dropPickUpWeapon; any of the three
    /// types can be rolled, so each of those arrays needs three entries.
    /// </summary>
    public int Type = default;
    /// <summary>
    /// Pool size: 3 for Pistol and 10 for the other two types; the pool is filled only in Start.
    /// </summary>
    private int bulletsAmount = default;
    public LayerMask HitLayer = default;
    private Vector3 dir = default;
    private Quaternion targetRotation = default;
    private GangsterWaveSpawner waveSpawner = default;
    private ScoreManager scoreManager = default;
    // ENUM
    public GType gangsterType;
    //LISTS
    private List<GameObject> bulletList;
    //MAX SPAWNED
    [SerializeField] private SpriteRenderer content = default;
    /// <summary>
    /// Color.Lerp clamps its factor to 0..1, so the icon shows lowColor at health 0 or below and
    /// fullColor once health is 1 or more.
    /// </summary>
    [SerializeField] private Color fullColor = default;
    [SerializeField] private Color lowColor = default;
    // ENUM GANGSTER TYPE
    public enum GType
    {
        Pistol,
        AssaultRifle,
        SubMachineGun
    };
    #endregion Attribute
    /// <summary>
    /// Use this for initialization.
    /// </summary>
    void Start()
    {
        //REFERENCES
        anim = GetComponent<Animator>();
        scoreManager =FindObjectOfType<ScoreManager>();
        //FIND 
        waveSpawner = FindObjectOfType<GangsterWaveSpawner>();
        // Needs an object tagged Player when the gangster starts; any target set in the inspector
        // is replaced here.
        target = GameObject.FindGameObjectWithTag("Player").transform;
        //RANDOM FOR GANGSTER TYPE
        gangsterType = (GType)Random.Range(0, 3);
        //WEAPON CONFIGURATION
        //PISTOL
        if (gangsterType == GType.Pistol)
        {
            // Random.Range(0, 3) on ints yields 0, 1 or 2, so every enum member can be picked;
            // Type mirrors that value as an array index.
            Type = 0;
            bulletsAmount = 3;
        }
        //ASSAULT RIFLE
        if (gangsterType == GType.AssaultRifle)
        {
            Type = 1;
            bulletsAmount = 10;
        }
        //SUBMACHINE GUN
        if (gangsterType == GType.SubMachineGun)
        {
            Type = 2;
            bulletsAmount = 10;
        }
        //ACTIVATE WEAPON TYPE
        Weapon[Type].SetActive(true);
        //LISTS
        bulletList = new List<GameObject>();
        //BULLET INSTANTIATE
        for (int i = 0; i < bulletsAmount; i++)
        {
            // Each pooled bullet is a clone of the prefab for this type, kept inactive until
            // StartBullet takes it.
            GameObject obj = Instantiate(bullet[Type]);
            obj.SetActive(false);
            bulletList.Add(obj);
            // Parenting to the gangster and zeroing localPosition parks idle bullets at its
            // origin; the same parent is handed to the projectile through parentObj.
            obj.transform.parent = this.gameObject.transform;
            obj.GetComponent<ExplodingProjectile>().parentObj = obj.transform.parent;
            obj.transform.localPosition = new Vector3(0, 0, 0);
        }



    }

    //UPDATE
    private void Update()
    {
        // Once isDead is set, all steering and movement stop.
        if (isDead == false)
        {
            //GET THE DIREECTION TO THE TARGET
            dir = (target.position - transform.position).normalized;
            //VARIABLES
            RaycastHit hitFront;
            // Rays start one unit above the pivot and ignore the gangster's own transform; a hit
            // adds the surface normal to the heading. Example: target straight ahead (0,0,1) and a
            // wall normal of (0.7,0,-0.7) give (0.7,0,0.3), turning it to the right.
            if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), transform.forward, out hitFront, raySize, HitLayer) && hitFront.transform != transform)
            {
                Debug.DrawLine(transform.position + new Vector3(0, 1, 0), (hitFront.point), Color.red);
                dir += hitFront.normal;
            }
            // The side rays start one unit right and left of the pivot at its own height, not
            // raised like the centre ray, and reuse hitFront.
            Vector3 right = transform.position + transform.right;
            Vector3 left = transform.position - transform.right;
            // fwd is used only to draw the centre ray in the editor.
            Vector3 fwd = transform.TransformDirection(Vector3.forward);
            fwd *= raySize;
            Debug.DrawRay(transform.position + new Vector3(0, 1, 0), fwd, Color.white);
            if (Physics.Raycast(right, transform.forward, out hitFront, raySize, HitLayer) && hitFront.transform != transform)
            {
                Debug.DrawLine(right, (hitFront.point), Color.red);
                dir += hitFront.normal;
            }
            if (Physics.Raycast(left, transform.forward, out hitFront, raySize, HitLayer) && hitFront.transform != transform)
            {
                Debug.DrawLine(left, (hitFront.point), Color.red);
                dir += hitFront.normal;
            }

            if (runAway == false)
            {
                //NORMAL ROTATION
                targetRotation = Quaternion.LookRotation(dir);
                // At 10 or less it stands still, at 10 or more it runs at 5, and under 15 it
                // shoots. At exactly 10 both speed checks pass and the later one wins, so it runs;
                // at exactly 15 neither shooting check passes and Shooting keeps its last value.
                float distance = Vector3.Distance(target.position, transform.position);
                //IDLE
                if (distance <= 10.0f)
                {
                    Speed = 0f;
                    anim.SetInteger("MoveState", 0);
                }
                //RUNNING
                if (distance >= 10.0f)
                {
                    Speed = 5.0f;
                    anim.SetInteger("MoveState", 2);
                }
                //SHOOT
                if (distance < 15.0f)
                {
                    anim.SetBool("Shooting", true);
                    anim.SetInteger("WeaponType", Type);
                }
                if (distance > 15.0f)
                {
                    anim.SetBool("Shooting", false);
                }
          
            }
            //RUN AWAY
            if (runAway == true)
            {
                //INVERTED ROTATION
                targetRotation = Quaternion.LookRotation(-dir);
                // Zeroing health makes the next DestroyGangster call skip the hit branch and kill
                // it; the 3-second Destroy is requested on every frame this branch runs.
                Speed = 15f;
                anim.SetInteger("MoveState", 2);
                anim.SetBool("Shooting", false);
                health = 0f;
                Destroy(gameObject, 3f);
            }
            // Zeroing the x and z components leaves only a rotation about the vertical axis, so
            // the gangster never pitches or rolls; Quaternion.Lerp normalizes the result.
            targetRotation.x = 0;
            targetRotation.z = 0;
            //ROTATION
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

            //BASIC MOVEMENT
            transform.position += transform.forward * Time.deltaTime * Speed;
        }
    }

    //BULLET MANAGER METHOD
    public void StartBullet()
    {
        //START MUZZLEFLARE EFFECT
        muzzleflare[Type].GetComponent<ParticleSystem>().Play();
        // Takes the first inactive bullet and breaks, so one call fires at most one bullet; if
        // every bullet is active, nothing fires but the muzzle flare above still plays.
        for (int i = 0; i < bulletList.Count; i++)
        {
            if (!bulletList[i].activeInHierarchy)
            {
                //TRANSFORM CONFIGURATIONS POSITION AND ROTATION
                bulletList[i].transform.position = firePoint[Type].position;
                bulletList[i].transform.rotation = firePoint[Type].rotation;
                //BULLET ACTIVE
                bulletList[i].SetActive(true);
                //ADD FORCE IN BULLET RIGIDBODY BASED ON FIRE POINT DIRECTION
                bulletList[i].GetComponent<Rigidbody>().AddForce(firePoint[Type].forward *
                bulletSpeed);
                //GET THE TYPE GANGSTER
                if (gangsterType == GType.Pistol)
                {
                    AudioController.Play("Pistol");
                }
                if (gangsterType == GType.AssaultRifle)
                {
                    AudioController.Play("AssaultRifle");
                }
                if (gangsterType == GType.SubMachineGun)
                {
                    AudioController.Play("SubMachineGun");
                }

                break;

            }
        }
    }

    /// <summary>
    /// Called once per hit; Grenade sets health to 0 before calling, so only the death branch runs.
    /// </summary>
    public void DestroyGangster()
    {
        if (health > 0)
        {
           // Example: health 1 and damageDealing 0.25 leave 0.75, tinting the icon three quarters
           // of the way from lowColor to fullColor, and the icon timer restarts at 3 seconds.
           health -= damageDealing;
            content.gameObject.SetActive(true);
            content.color = Color.Lerp(lowColor, fullColor, health);
            disableTimer = 3;

            if (!coroutineStarted)
            {
                coroutineStarted = true;
                StartCoroutine(HideHealthIcon());
            }
        }

        // isDead makes this branch run once, so the kill count, achievement step, drops and
        // spawner decrement happen once even if more hits land at zero health.
        if (health <=0 && !isDead)
        {
            GooglePlayManager.IncrementAchivement("ACHIEVEMENT_ID_TERROR", 1);




            scoreManager.AddKillToTotal();
           
            // The blood and pickup fields are replaced by the spawned copies below.
            isDead = true;
            //CONTENT
            content.gameObject.SetActive(false);
            //BLOOD
            blood = Instantiate(blood, new Vector3(gameObject.transform.position.x, 0.1f, gameObject.transform.position.z), gameObject.transform.rotation);
            //PICK UP WEAPON
            dropPickUpWeapon[Type] = Instantiate(dropPickUpWeapon[Type], new Vector3(gameObject.transform.position.x, 2, gameObject.transform.position.z), Quaternion.Euler(0, 0, 0));
            //CONFIGURATIONS
            peopleMesh.GetComponent<CapsuleCollider>().enabled = false;
            // A kinematic body with its colliders off stays where it fell during the death
            // animation until it is removed 10 seconds later.
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<CapsuleCollider>().enabled = false;
            GetComponent<Animator>().SetBool("Death", true);
            // The spawner call below lowers its enemy count by one; at zero its Update starts the
            // next wave.
            Destroy(gameObject, 10f);
            //CALLS
            waveSpawner.CallWaveSpawner();
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Water"))
        {
            // Entering a Water trigger puts the gangster back at height 0 after 3 seconds, keeping
            // x and z.
            StartCoroutine(ResetPosition());

        }
    }
    /// <summary>
    /// Ticks once per second; each hit resets disableTimer to 3, so the icon hides three ticks
    /// after the last hit. Example: hit at 0 s, tick at 1 s leaves 2, hit at 1.5 s resets to 3,
    /// ticks at 2, 3 and 4 s hide it at 4 s.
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
    //RESET POSITION
    IEnumerator ResetPosition()
    {
        yield return new WaitForSeconds(3f);
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
    }
}
