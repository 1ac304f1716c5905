/*
 * Checks each physics step whether the object hit something since the previous step. It casts a
 * ray along the segment travelled, so a fast object cannot skip past a thin collider between two
 * steps. On a hit on HitLayer, it moves to the hit point and picks a damage value from
 * ProjectileType, BulletType and the hit object's tag. It writes that value into the target's
 * damage component and calls the target's damage method. The object is then deactivated and placed
 * back under parentObj, either at once on a hit or one second after being enabled.
 */
using UnityEngine;

public class ExplodingProjectile : MonoBehaviour
{
    public PType ProjectileType;
    public BType BulletType;

    public bool ignorePrevRotation;
    /// <summary>
    /// Position at the end of the last physics step and the start point of the next swept ray.
    /// Start and OnEnable reset it, so a reused object does not sweep from wherever it was last
    /// hidden.
    /// </summary>
    private Vector3 previousPosition;
    
    public GameObject CollidedObject;
    public LayerMask HitLayer;
    public Transform parentObj;

    private void Start()
    {
        previousPosition = transform.position;
    }
   


    void OnEnable()
    {
        previousPosition = transform.position;
        transform.GetComponent<Rigidbody>().WakeUp();
        // Lifetime limit: one second after each enable the object hides itself unless a hit comes
        // first. OnDisable cancels this pending call so it cannot fire during a later use.
        Invoke("hideBullet", 1);
    }
    void OnDisable()
    {
       
        transform.GetComponent<Rigidbody>().Sleep();
        CancelInvoke();
    }

    /// <summary>
    /// Puts the object back under parentObj at the parent's position, the same end state a hit
    /// produces in CheckCollision.
    /// </summary>
    void hideBullet()
    {
        gameObject.SetActive(false);
        transform.parent = parentObj;
        transform.position = parentObj.transform.position;
    }

    void FixedUpdate()
    {
        // The ray is cast before previousPosition is updated, so it covers exactly the movement
        // made since the last FixedUpdate.
        CheckCollision(previousPosition);
        previousPosition = transform.position;
       
    }
    void CheckCollision(Vector3 prevPos)
    {
        RaycastHit hit;
        // Example: previous (0,0,0) and current (0,0,5) give a ray along +z of length 5. A
        // collider on HitLayer at z=3 is hit, and the object is moved back to z=3.
        Vector3 velocity = transform.position - prevPos;
        Ray ray = new Ray(prevPos, velocity);
       
        float dist = Vector3.Distance(transform.position, prevPos);

        if (Physics.Raycast(ray, out hit, dist, HitLayer ))
        {
            transform.position = hit.point; //Position of the object where it is hit
            CollidedObject = hit.collider.gameObject;

            // Damage per type for small, pistol and minigun bullets is 0.02/0.08/0.2 on vehicle
            // colliders and 0.1/0.2/0.5 on characters.
            if (ProjectileType == PType.PlayerBullet)
            {
                if (CollidedObject.tag == "VehicleCollider")
                {
                   
                    // If BulletType matches none of the three cases, damageDealing keeps its
                    // previous value and CallhealthMethod still runs.
                    if (BulletType == BType.SmallBullet)
                    {
                        CollidedObject.GetComponent<CollisionDetectionScript>().damageDealing = 0.02f;
                    }
                    if (BulletType == BType.PistolBullet)
                    {
                        CollidedObject.GetComponent<CollisionDetectionScript>().damageDealing = 0.08f;
                    }
                    if (BulletType == BType.MinigunBullet)
                    {
                        CollidedObject.GetComponent<CollisionDetectionScript>().damageDealing = 0.2f;
                    }
                    CollidedObject.GetComponent<CollisionDetectionScript>().CallhealthMethod();
                }

                if (CollidedObject.tag == "Police" || CollidedObject.tag == "Pedestrian" || CollidedObject.tag == "RivalGang")
                {
                    if (BulletType == BType.SmallBullet)
                    {
                        CollidedObject.GetComponent<Health>().damageDealing = 0.1f;
                    }
                    if (BulletType == BType.PistolBullet)
                    {
                        CollidedObject.GetComponent<Health>().damageDealing = 0.2f;
                    }
                    if (BulletType == BType.MinigunBullet)
                    {
                        CollidedObject.GetComponent<Health>().damageDealing = 0.5f;
                    }

                    CollidedObject.GetComponent<Health>().Damage();
                }
                if(CollidedObject.tag == "WaveRivalGang")
                {
                    if (BulletType == BType.SmallBullet)
                    {
                        CollidedObject.GetComponent<GangsterWaveAI>().damageDealing = 0.1f;
                    }
                    if (BulletType == BType.PistolBullet)
                    {
                        CollidedObject.GetComponent<GangsterWaveAI>().damageDealing = 0.2f;
                    }
                    if (BulletType == BType.MinigunBullet)
                    {
                        CollidedObject.GetComponent<GangsterWaveAI>().damageDealing = 0.5f;
                    }

                    CollidedObject.GetComponent<GangsterWaveAI>().DestroyGangster();
                }
            }
            // Only small and pistol bullets set a damage value here. Player damage goes to the
            // first PlayerHealth found in the scene, not to a component read from the hit object.
            if (ProjectileType == PType.PoliceBullet)
            {
                if (CollidedObject.tag == "Player")
                {
                    PlayerHealth p = FindObjectOfType<PlayerHealth>();

                    if (BulletType == BType.PistolBullet)
                    {
                        // Player damage uses whole units (2 for pistol, 1 for small), unlike the
                        // fractional values used for vehicles and characters.
                        p.damageDealing = 2;
                    }
                    if (BulletType == BType.SmallBullet)
                    {
                        p.damageDealing = 1;
                    }
                    p.Damage();
                }

               if (CollidedObject.tag == "VehicleCollider")
                {

                    if (BulletType == BType.SmallBullet)
                    {
                        CollidedObject.GetComponent<CollisionDetectionScript>().damageDealing = 0.02f;
                    }
                    if (BulletType == BType.PistolBullet)
                    {
                        CollidedObject.GetComponent<CollisionDetectionScript>().damageDealing = 0.08f;
                    }
                    CollidedObject.GetComponent<CollisionDetectionScript>().CallhealthMethod();
                }

            }
            // Any hit on HitLayer ends the object, even when the tag matches none of the cases
            // above.
            gameObject.SetActive(false);
            transform.parent = parentObj;
            transform.localPosition = new Vector3(0,0,0);
        }
    }
}
