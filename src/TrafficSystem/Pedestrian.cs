/*
 * Moves a pedestrian each frame, either along the waypoints of a WayRoad or, once runAway is set,
 * straight away from the object tagged Player, which it looks up again whenever the one it holds
 * is missing or inactive. Update picks a direction and speed for the current mode, eases the
 * heading toward that direction and steps along the current facing. NextWaypoint picks the
 * following index through the reached point's Waypoint component and turns round at a road end.
 * RammedByCar and GetUp toggle isDisable, which freezes movement during the fall, and
 * DestroyPedestrian lowers the manager's count before a delayed Destroy.
 */
using UnityEngine;

namespace TrafficSystem
{
    /// <summary>
    /// Walks its road from waypoint to waypoint, turning round at either end, or runs from the
    /// player once runAway is set.
    /// </summary>
    public class Pedestrian : MonoBehaviour
    {
        [Header("Road")]
        public WayRoad Waypoints;
        /// <summary>
        /// Index into Waypoints.waypoints of the point being walked to.
        /// </summary>
        public int currentWaypoint;
        public bool reverseDirection;

        [Header("MSC")]
        public Transform target;
        private Animator anim;

        [Header("Variables")]
        public float Speed = 2f;
        public float runSpeed = 8f;
        public float rotationSpeed = 5f;
        public float reachDistance = 1f;
        public float DeathTimer;
        public bool isDisable;
        public bool isDead;
        public bool runAway;
        private Vector3 dir;
        private Quaternion targetRotation;
        private float currentSpeed;

        void Awake()
        {
            anim = GetComponent<Animator>();
        }

        public void FindPlayer()
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                target = player.transform;
            }
        }

        void Update()
        {
            if (!isDisable && !isDead)
            {
                if (runAway)
                {
                    if (target == null || !target.gameObject.activeInHierarchy)
                    {
                        FindPlayer();
                    }
                    if (target == null)
                    {
                        return;
                    }
                    // Points from the player to the pedestrian, so moving along it widens the gap.
                    dir = transform.position - target.position;
                    currentSpeed = runSpeed;
                    // MoveState is 2 while running, 1 while walking the road and 0 while standing.
                    anim.SetInteger("MoveState", 2);
                }
                else if (Waypoints != null && Waypoints.waypoints.Count > 0)
                {
                    // An index of -1, or one past the end, becomes 0 instead of throwing on the
                    // lookup below.
                    if (currentWaypoint < 0 || currentWaypoint >= Waypoints.waypoints.Count)
                    {
                        currentWaypoint = 0;
                    }
                    dir = Waypoints.waypoints[currentWaypoint].position - transform.position;
                    dir.y = 0;
                    if (dir.magnitude <= reachDistance)
                    {
                        NextWaypoint();
                        dir = Waypoints.waypoints[currentWaypoint].position - transform.position;
                    }
                    currentSpeed = Speed;
                    anim.SetInteger("MoveState", 1);
                }
                else
                {
                    anim.SetInteger("MoveState", 0);
                    return;
                }

                dir.y = 0;
                // Skips turning when the direction is almost zero, where LookRotation has nothing
                // to face.
                if (dir.sqrMagnitude > 0.0001f)
                {
                    targetRotation = Quaternion.LookRotation(dir);
                    targetRotation.x = 0;
                    targetRotation.z = 0;
                    // Turns rotationSpeed * deltaTime of the remaining angle each frame, e.g. 5 *
                    // 0.02 = 0.1 at 50 fps, so the turn slows as it nears the heading.
                    transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
                }
                // Steps along the current facing, not along dir, so the path curves while the body
                // turns.
                transform.position += transform.forward * Time.deltaTime * currentSpeed;
            }
        }

        /// <summary>
        /// Steps to the reached waypoint's next one, or its previous one when walking backwards; at
        /// either end of the road it turns round.
        /// </summary>
        void NextWaypoint()
        {
            Waypoint point = Waypoints.waypoints[currentWaypoint].GetComponent<Waypoint>();
            Transform next = reverseDirection ? point.GetPreviousWaypoint() : point.GetNextWaypoint();
            if (next == null)
            {
                // At an end the direction flips and the other neighbour is taken, so the walk goes
                // back the way it came.
                reverseDirection = !reverseDirection;
                next = reverseDirection ? point.GetPreviousWaypoint() : point.GetNextWaypoint();
            }
            currentWaypoint = Waypoints.waypoints.IndexOf(next);
        }

        public void RammedByCar()
        {
            if (!isDisable && !isDead)
            {
                isDisable = true;
                anim.SetBool("Falling", true);
            }
        }

        public void GetUp()
        {
            anim.SetBool("Falling", false);
            isDisable = false;
        }

        public void DestroyPedestrian(TrafficSystemManager manager)
        {
            if (!isDead)
            {
                isDead = true;
                // The isDead guard makes the count drop only once per pedestrian.
                manager.curPedSpawned--;
                Destroy(gameObject, DeathTimer);
            }
        }
    }
}
