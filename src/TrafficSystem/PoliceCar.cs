/*
 * Drives a physics car each fixed step toward the object tagged Player, finding it again when it
 * is missing or inactive. The car halts within stopDistance and spawns the lawEnforcement prefab
 * once beside itself; with runAway set it heads straight away at full speed and never stops. The
 * heading eases toward the chosen direction, and motion comes from setting the Rigidbody's
 * velocity along the car's forward axis. DestroyVehicle lowers the manager's police-car count once
 * and stops the car before its delayed removal.
 */
using UnityEngine;

namespace TrafficSystem
{
    /// <summary>
    /// Police car driver: drives to the Player, stops near it and lets its officers out once; while
    /// runAway is set it drives away instead.
    /// </summary>
    public class PoliceCar : MonoBehaviour
    {
        [Header("Officers")]
        public GameObject lawEnforcement;

        [Header("MSC")]
        public Transform target;

        [Header("Variables")]
        public float Speed = 12f;
        public float rotationSpeed = 5f;
        public float stopDistance = 12f;
        public float DeathTimer;
        public bool isDead;
        public bool runAway;
        /// <summary>
        /// Set by LetOfficersOut so officers spawn only once per car.
        /// </summary>
        public bool officersOut;
        private Vector3 dir;
        private Quaternion targetRotation;
        private Rigidbody rb;

        void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        public void FindPlayer()
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                target = player.transform;
            }
        }

        void FixedUpdate()
        {
            if (!isDead)
            {
                // The player object is inactive while it rides in a car; the car carries the tag then.
                if (target == null || !target.gameObject.activeInHierarchy)
                {
                    FindPlayer();
                }
                if (target == null)
                {
                    return;
                }

                dir = target.position - transform.position;
                dir.y = 0;
                float speed = Speed;

                if (!runAway)
                {
                    targetRotation = Quaternion.LookRotation(dir);
                    if (dir.magnitude <= stopDistance)
                    {
                        // Halting only zeroes the velocity set below; the car still turns to face
                        // the player.
                        speed = 0;
                        if (!officersOut)
                        {
                            LetOfficersOut();
                        }
                    }
                }
                else
                {
                    // Faces the opposite way and keeps full speed, whatever the distance.
                    targetRotation = Quaternion.LookRotation(-dir);
                }

                if (dir.sqrMagnitude > 0.0001f)
                {
                    targetRotation.x = 0;
                    targetRotation.z = 0;
                    // Turns rotationSpeed * deltaTime of the remaining angle each step, e.g. 5 *
                    // 0.02 = 0.1 at the default fixed step.
                    transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
                }
                // Replaces any velocity that physics gave the car, so every step it moves along
                // its facing at Speed or 0.
                rb.velocity = transform.forward * speed;
            }
        }

        /// <summary>
        /// The officers step out beside the driver's door.
        /// </summary>
        void LetOfficersOut()
        {
            officersOut = true;
            // Spawns two units to the car's right, with the car's rotation.
            Instantiate(lawEnforcement, transform.position + transform.right * 2f, transform.rotation);
        }

        void OnDisable()
        {
            if (rb != null)
            {
                rb.velocity = Vector3.zero;
            }
        }

        public void DestroyVehicle(TrafficSystemManager manager)
        {
            if (!isDead)
            {
                isDead = true;
                // Guarded by isDead so the count drops only once per car.
                manager.curLawCarsSpawned--;
                rb.velocity = Vector3.zero;
                Destroy(gameObject, DeathTimer);
            }
        }
    }
}
