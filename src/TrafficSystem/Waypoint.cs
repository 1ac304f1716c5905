/*
 * A node in a linked path of waypoints. nextWaypoint and previousWaypoint let agents walk the path
 * in either direction, and Instatiate_Pedestrian spawns a pedestrian here when the manager allows
 * it.
 */
using UnityEngine;

namespace TrafficSystem
{
    public class Waypoint : MonoBehaviour
    {
        [Tooltip("Pedestrian System Manager Reference")]
        public TrafficSystemManager manager;
        [Tooltip("Next waypoint Reference. Target will move to this point once hit this waypoint")]
        public Waypoint nextWaypoint;
        public Waypoint previousWaypoint;

        /// <summary>
        /// Spawns a pedestrian at this waypoint's position and rotation, gives it a random walking
        /// direction, and increments the manager's spawn count. When CanSpawnPedestrians is false,
        /// it only logs.
        /// </summary>
        public void Instatiate_Pedestrian()
        {
            if (manager.CanSpawnPedestrians())
            {
                GameObject go = Instantiate(manager.Get_Pedestrian(), transform.position, transform.rotation);
                // The int overload of Random.Range excludes the upper bound, so r is 0 or 1,
                // giving an even chance for each direction.
                int r = Random.Range(0, 2);
                if (r == 0)
                {
                    go.GetComponent<Pedestrian>().reverseDirection = false;
                }
                if (r == 1)
                {
                    go.GetComponent<Pedestrian>().reverseDirection = true;
                }
                    manager.curPedSpawned++;
            }
            else Debug.Log("FULL");
           
        }
    
        /// <summary>
        /// Returns null at the end of the chain, so callers must handle a path that stops here.
        /// </summary>
        public Transform GetNextWaypoint()
        {
            if (nextWaypoint)
            {
                return nextWaypoint.transform;
            }
            else
            {
                return null;
            }
        }

        public Transform GetPreviousWaypoint()
        {
            if (previousWaypoint)
            {
                return previousWaypoint.transform;
            }
            else
            {
                return null;
            }
        }

    }

}
