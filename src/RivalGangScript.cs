/*
 * Drives a rival gang member that, once Attacked, walks toward the player, stops within 10 units,
 * shoots within 15, or flees while runAway is set, and steers away from buildings using three
 * forward raycasts. Start picks a random weapon type and builds a pool of inactive bullets
 * parented to the gangster, and StartBullet fires the first idle one. RammedByCar alerts every
 * RivalGang-tagged member and freezes this one until GetUp. DestroyGangster marks it dead, lowers
 * the traffic manager's spawned-gangster count and destroys it after DeathTimer. Type indexes
 * Weapon, bullet, firePoint, muzzleflare and dropPickUpWeapon, so each array needs an entry for
 * indices 0 to 2.
 */
using System.Collections.Generic;
using TrafficSystem;
using UnityEngine;

public class RivalGangScript : MonoBehaviour
{
    [Header("FirePints")]
    public Transform[] firePoint;

    [Header("Bullets")]
    public GameObject[] bullet;

    [Header("Weapons")]
    public GameObject[] Weapon;

    [Header("PickUps")]
    public GameObject[] dropPickUpWeapon;

    [Header("Muzzleflare")]
    public GameObject[] muzzleflare;

    [Header("MSC")]
    public Transform target;
    private Animator anim;

    [Header("Variables")]
    public float DeathTimer;
    public float Speed;
    public float rotationSpeed;
    public float bulletSpeed;
    public int Type;
    /// <summary>
    /// Bitmask of the Buildings layer, used only by the avoidance raycasts.
    /// </summary>
    private int layer_mask;
    /// <summary>
    /// Pool size, which caps how many shots can be in flight at once.
    /// </summary>
    private int bulletsAmount;
    public bool isDead;
    /// <summary>
    /// Gate for all movement in Update; RammedByCar sets it on every gang member.
    /// </summary>
    public bool Attacked;
    public bool runAway;
    public bool isDisable;
    Vector3 dir;
    Quaternion targetRotation;

    public GType gangsterType;
    private List<GameObject> bulletList;

    void Start()
    {
        layer_mask = LayerMask.GetMask("Buildings");

        anim = GetComponent<Animator>();
        FindPlayer();

        // The integer Random.Range excludes its max, so this yields 0 to 2, one per GType value.
        gangsterType = (GType)Random.Range(0, 3);


        if (gangsterType == GType.Pistol)
        {
            Type = 0;
            bulletsAmount = 3;
        }
        if (gangsterType == GType.AssaultRifle)
        {
            Type = 1;
            bulletsAmount = 10;
        }
        if (gangsterType == GType.SubMachineGun)
        {
            Type = 2;
            bulletsAmount = 10;
        }

        // Type mirrors gangsterType as an int, for indexing arrays and the animator's WeaponType.
        Weapon[Type].SetActive(true);


        bulletList = new List<GameObject>();
        // Pistols get 3 pooled bullets; rifles and submachine guns get 10.
        for (int i = 0; i < bulletsAmount; i++)
        {
            GameObject obj = Instantiate(bullet[Type]);
            obj.SetActive(false);

            bulletList.Add(obj);
            obj.transform.parent = gameObject.transform;
            // Storing the parent lets a hidden bullet return here; the bullet prefab must have an
            // ExplodingProjectile component.
            obj.GetComponent<ExplodingProjectile>().parentObj = obj.transform.parent;
            obj.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    public void FindPlayer()
    {
        //Find the Player by tag
        target = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void Update()
    {
        if (Attacked && !isDead && !isDisable)
        {
            if (!AudioController.IsPlaying("MusicTrack_4"))
            {
                AudioController.PlayMusic("MusicTrack_4");
            }

            // Each avoidance hit adds five times the surface normal: a target ahead at (0,0,1)
            // with a wall normal of (0,0,-1) gives (0,0,-4), so the gangster turns away.
            dir = (target.position - transform.position).normalized;
            RaycastHit hit;
            // Building hits within 5 units push dir along the surface normal.
            if (Physics.Raycast(transform.position, transform.forward, out hit, 5, layer_mask) && hit.transform != transform)
            {
                Debug.DrawLine(transform.position, hit.point, Color.red);
                dir += hit.normal * 5;
            }

            // Side rays start 2 units left and right of center, so walls beside the path also push
            // the direction.
            Vector3 leftRayPosition = transform.position - transform.right * 2;
            Vector3 rightRayPosition = transform.position + transform.right * 2;

            if (Physics.Raycast(leftRayPosition, transform.forward, out hit, 5, layer_mask) && hit.transform != transform)
            {
                Debug.DrawLine(leftRayPosition, hit.point, Color.red);
                dir += hit.normal * 5;
            }

            //RIGHT
            if (Physics.Raycast(rightRayPosition, transform.forward, out hit, 5, layer_mask) && hit.transform != transform)
            {
                Debug.DrawLine(rightRayPosition, hit.point, Color.red);
                dir += hit.normal * 5;
            }

            if (!runAway)
            {
                // Determine the target rotation.  This is the rotation if the transform looks at the target point.
                targetRotation = Quaternion.LookRotation(dir);
                float distance = Vector3.Distance(target.position, transform.position);
                // At exactly 10 both branches run and the second wins, so the speed is 5.
                if (distance <= 10) // Менше 10
                {
                    Speed = 0;
                    anim.SetInteger("MoveState", 0);
                }
                if (distance >= 10)
                {
                    Speed = 5;
                    anim.SetInteger("MoveState", 2);
                }

                // At exactly 15 neither shooting branch runs, so the animator keeps its previous
                // Shooting state.
                if (distance < 15)
                {
                    anim.SetBool("Shooting", true);
                    anim.SetInteger("WeaponType", Type);

                }
                if (distance > 15)
                {
                    anim.SetBool("Shooting", false);
                }
            }
            if (runAway)
            {
                // Fleeing inverts the avoidance-adjusted direction as well as the direction to the
                // target.
                targetRotation = Quaternion.LookRotation(-dir);
                Speed = 15;
                anim.SetInteger("MoveState", 2);
                anim.SetBool("Shooting", false);
            }

            //block X/Z turn
            targetRotation.x = 0;
            targetRotation.z = 0;

            //Смотрим в сторону объекта
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

            // Movement follows the current facing rather than dir, so the path lags behind the
            // turn.
            transform.position += transform.forward * Time.deltaTime * Speed; // Передвигаем объект
        }
    }

    public void RammedByCar()
    {
        if (!isDisable && !isDead)
        {
            GameObject[] RivalGang = GameObject.FindGameObjectsWithTag("RivalGang");

            foreach (GameObject g in RivalGang)
            {
                g.GetComponent<RivalGangScript>().Attacked = true;
            }

            // Update stops moving this gangster until GetUp clears the flag.
            isDisable = true;

            anim.SetBool("Falling", true);
            anim.SetBool("Shooting", false);
        }
    }
    public void GetUp()
    {
        anim.SetBool("Falling", false);
        isDisable = false;
    }

    public void StartBullet()
    {
        // The flare plays even when every pooled bullet is active and no shot leaves.
        muzzleflare[Type].GetComponent<ParticleSystem>().Play();
        for (int i = 0; i < bulletList.Count; i++)
        {
            if (bulletList[i].activeInHierarchy == false)
            {
                bulletList[i].transform.position = firePoint[Type].position;
                bulletList[i].transform.rotation = firePoint[Type].rotation;
                bulletList[i].SetActive(true);
                bulletList[i].GetComponent<Rigidbody>().AddForce(firePoint[Type].forward * bulletSpeed);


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
                // Firing stops after the first idle bullet, so one call fires at most one shot.
                break;
            }
        }
    }
    public void DropPickUpItem()
    {
        // The spawned instance replaces the array slot, so the next drop for this Type clones that
        // instance.
        dropPickUpWeapon[Type] = Instantiate(dropPickUpWeapon[Type], new Vector3(gameObject.transform.position.x, 2f, gameObject.transform.position.z), Quaternion.Euler(0f, 0f, 0f));
    }
    public void DestroyGangster(TrafficSystemManager trafficSystem)
    {
        // The isDead check keeps repeated calls from lowering the spawn count more than once.
        if (!isDead && gameObject.tag == "RivalGang")
            {
                trafficSystem = FindObjectOfType<TrafficSystemManager>();
                isDead = true;
                trafficSystem.curGangsterSpawned--;
                Destroy(gameObject, DeathTimer);
            }
    }
    /// <summary>
    /// The declaration order must match Type indices 0 to 2 and the random range in Start.
    /// </summary>
    public enum GType
    {
        Pistol,
        AssaultRifle,
        SubMachineGun,
    }
}
