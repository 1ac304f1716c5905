/*
 * Drives an armed enemy that chases or flees the object tagged Player, steers around the Buildings
 * layer and fires pooled projectiles. Start finds the target and fills the bullet pool. Update
 * turns and moves the body and sets Animator parameters, but only while neither isDisable nor
 * isDead is set. StartBullet launches the next idle bullet. RammedByCar and GetUp switch isDisable
 * to pause and resume movement, and DestroyLawEnforcers sets isDead and removes the object after
 * DeathTimer seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LawEnforcement : MonoBehaviour
{
    [Header("FirePints")]
    public Transform firePoint;

    [Header("Bullets")]
    public GameObject bullet;

    [Header("PickUps")]
    public GameObject dropPickUpWeapon;

    [Header("Muzzleflare")]
    public GameObject muzzleflare;

    [Header("MSC")]
    public Transform target;
    private Animator anim;

    [Header("Variables")]
    public float Speed;
    public float rotationSpeed;
    public float bulletSpeed;
    public float DeathTimer;
    public bool isDisable;
    public bool isDead;
    public bool runAway;
    private int bulletsAmount;
    /// <summary>
    /// Mask for the Buildings layer only, so the steering rays ignore every other layer.
    /// </summary>
    private int layer_mask;
    private Vector3 dir;
    private Quaternion targetRotation;
    public GType PoliceType;


    /// <summary>
    /// Bullet pool; an entry counts as free while its GameObject is inactive.
    /// </summary>
    private List<GameObject> bulletList;
    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        layer_mask = LayerMask.GetMask("Buildings");
        // Update reads target.position, so the target must be found before the first frame.
        FindPlayer();

        bulletList = new List<GameObject>();

        // Pool size: 3 bullets for Pistol, 10 for every other type.
        if (PoliceType == GType.Pistol)
        {
            bulletsAmount = 3;
        }
        else
        {
            bulletsAmount = 10;
        }

        for (int i = 0; i < bulletsAmount; i++)
        {
            GameObject obj = Instantiate(bullet);
            obj.SetActive(false);
            bulletList.Add(obj);
            // Each bullet is parented to this enemy at its local origin, and its
            // ExplodingProjectile gets this transform through parentObj.
            obj.transform.parent = gameObject.transform;
            obj.GetComponent<ExplodingProjectile>().parentObj = obj.transform.parent;
            obj.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    public void FindPlayer()
    {
        target = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        if (!isDisable && !isDead)
        {
            // The three rays below bend dir away from buildings.
            dir = (target.position - transform.position).normalized;
            RaycastHit hit;
            // A hit within 5 units adds five times the surface normal, which outweighs the
            // unit-length heading. Example: a heading of (0,0,1) and a wall normal of (0,0,-1)
            // give a dir of (0,0,-4), which turns the body away.
            if (Physics.Raycast(transform.position, transform.forward, out hit, 5, layer_mask))
            {
                // Skips hits on this enemy's own transform.
                if (hit.transform != transform)
                {
                    Debug.DrawLine(transform.position, hit.point, Color.red);
                    dir += hit.normal * 5;
                }
            }

            // The side probes start 2 units to each side and cast along the forward axis.
            Vector3 left = transform.position - transform.right * 2;
            Vector3 right = transform.position + transform.right * 2;

            if (Physics.Raycast(left, transform.forward, out hit, 5, layer_mask))
            {
                if (hit.transform != transform)
                {
                    Debug.DrawLine(left, hit.point, Color.red);
                    dir += hit.normal * 5;
                }
            }
            // The right-hand hit subtracts the normal, while the centre and left hits add it.
            if (Physics.Raycast(right, transform.forward, out hit, 5, layer_mask))
            {
                if (hit.transform != transform)
                {
                    Debug.DrawLine(right, hit.point, Color.red);
                    dir -= hit.normal * 5;
                }
            }

            if (!runAway)
            {
                targetRotation = Quaternion.LookRotation(dir);

                float dist = Vector3.Distance(target.position, transform.position);
                // At exactly 10 both checks run and the second one wins, so the enemy moves at
                // speed 5.
                if (dist <= 10)
                {
                    Speed = 0;
                    anim.SetInteger("MoveState", 0);
                }

                if (dist >= 10)
                {
                    Speed = 5;
                    anim.SetInteger("MoveState", 2);
                }

                // Below 10 the enemy stands and shoots, and from 10 up to 15 it walks and shoots.
                // At exactly 15 neither branch runs, so Shooting keeps its last value.
                if (dist < 15)
                {
                    anim.SetBool("Shooting", true);
                }
                if (dist > 15)
                {
                    anim.SetBool("Shooting", false);
                }
            }

            if (runAway)
            {
                // Fleeing faces the reverse of the steered direction, so the avoidance offsets are
                // reversed too.
                targetRotation = Quaternion.LookRotation(-dir);
                Speed = 15;
                anim.SetInteger("MoveState", 2);
                anim.SetBool("Shooting", false);
            }

            // Clearing x and z leaves only the y and w parts, so the turn stays about the vertical
            // axis. Quaternion.Lerp normalizes the result.
            targetRotation.x = 0;
            targetRotation.z = 0;

            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
            // Movement follows the current forward axis, not dir, so the body drifts along its
            // eased heading.
            transform.position += transform.forward * Time.deltaTime * Speed;
        }
    }

    /// <summary>
    /// Plays the muzzle flare, then launches the first inactive pooled bullet from firePoint with a
    /// force of bulletSpeed and plays the sound for this type. The break stops after one bullet. If
    /// every bullet is active, the flare still plays but nothing is fired.
    /// </summary>
    public void StartBullet()
    {
        muzzleflare.GetComponent<ParticleSystem>().Play();

        for (int i = 0; i < bulletList.Count; i++)
        {
            if (!bulletList[i].activeInHierarchy)
            {
                bulletList[i].transform.position = firePoint.position;
                bulletList[i].transform.rotation = firePoint.rotation;
                bulletList[i].SetActive(true);
                bulletList[i].GetComponent<Rigidbody>().AddForce(firePoint.forward * bulletSpeed);
                if (PoliceType == GType.Pistol)
                {
                    AudioController.Play("Pistol");
                }
                if (PoliceType==GType.AssaultRifle)
                {
                    AudioController.Play("AssaultRifle");
                }
                if (PoliceType == GType.SubMachineGun)
                {
                    AudioController.Play("SubMachineGun");
                }

                break;
            }
        }
    }

    public void RammedByCar()
    {
        // Acts only while the enemy is standing and alive, so repeated rams while it is down do
        // nothing.
        if (!isDisable && !isDead)
        {
            isDisable = true;
            anim.SetBool("Falling", true);
            anim.SetBool("Shooting", false);
        }
    }

    /// <summary>
    /// Clears the fall without checking isDead; isDead alone still keeps Update from moving a dead
    /// enemy.
    /// </summary>
    public void GetUp()
    {
        anim.SetBool("Falling", false);
        isDisable = false;
    }
    public void DestroyLawEnforcers()
    {
        if (!isDead)
        {
            // Only objects tagged Police, SWAT or Army are marked dead. Setting isDead stops
            // Update and makes repeat calls do nothing during the DeathTimer delay.
            if (this.gameObject.tag == "Police" || this.gameObject.tag == "SWAT" || this.gameObject.tag == "Army")
            {
                isDead = true;

                Destroy(this.gameObject, DeathTimer);
            }
        }
    }
    public enum GType
    {
        Pistol,
        AssaultRifle,
        SubMachineGun
    }
}
