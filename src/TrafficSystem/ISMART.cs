/*
 * Drives a traffic car along its WayRoad each physics step. It steers toward the current waypoint,
 * moves on when within reachDistance on the flat, and wraps to the first waypoint after the last.
 * A car without Waypoints, or with an empty list, or marked dead, is not driven. DestroyVehicle
 * marks the car dead once, lowers the matching count in TrafficSystemManager and destroys it after
 * DeathTimer.
 */
using UnityEngine;

namespace TrafficSystem
{
    /// <summary>
    /// Traffic car driver: drives its road's waypoints in order through the Rigidbody's velocity,
    /// back to the first after the last. A parked car has no road and stands.
    /// </summary>
    public class ISMART : MonoBehaviour
    {
        [Header("Road")]
        public WayRoad Waypoints;
        public int currentWaypoint;

        [Header("Variables")]
        public float Speed = 10f;
        public float rotationSpeed = 5f;
        public float reachDistance = 3f;
        /// <summary>
        /// Seconds before DestroyVehicle removes the car; the default of 0 destroys it at the end
        /// of the frame.
        /// </summary>
        public float DeathTimer;
        public bool isDead;
        private Vector3 dir;
        private Quaternion targetRotation;
        private Rigidbody rb;

        void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (!isDead && Waypoints != null && Waypoints.waypoints.Count > 0)
            {
                // An index out of range, for example after the road's list shrank, restarts at the
                // first waypoint.
                if (currentWaypoint < 0 || currentWaypoint >= Waypoints.waypoints.Count)
                {
                    currentWaypoint = 0;
                }
                dir = Waypoints.waypoints[currentWaypoint].position - transform.position;
                // Height is zeroed, so the reach test and steering use only the horizontal
                // distance.
                dir.y = 0;
                if (dir.magnitude <= reachDistance)
                {
                    // With 4 waypoints, reaching index 3 gives 4, which wraps to 0. dir is
                    // recomputed in the same step, so the car steers at the new target at once.
                    currentWaypoint++;
                    if (currentWaypoint >= Waypoints.waypoints.Count)
                    {
                        currentWaypoint = 0;
                    }
                    dir = Waypoints.waypoints[currentWaypoint].position - transform.position;
                    dir.y = 0;
                }

                // A near-zero direction is skipped so that LookRotation never gets a zero vector.
                if (dir.sqrMagnitude > 0.0001f)
                {
                    targetRotation = Quaternion.LookRotation(dir);
                    targetRotation.x = 0;
                    targetRotation.z = 0;
                    transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
                }
                // Velocity is set along the car's facing, not toward the waypoint, so the car
                // curves into each turn.
                rb.velocity = transform.forward * Speed;
            }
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
            // The isDead guard keeps a second call from lowering the counts again.
            if (!isDead)
            {
                isDead = true;
                // Parked cars lower the parked count and cars with a road lower the vehicle count.
                // A car with neither lowers no count.
                if (gameObject.tag == "ParkedCar")
                {
                    manager.curParkedCarSpawned--;
                }
                else if (Waypoints != null)
                {
                    manager.curVehicleSpawned--;
                }
                rb.velocity = Vector3.zero;
                Destroy(gameObject, DeathTimer);
            }
        }
    }
}
