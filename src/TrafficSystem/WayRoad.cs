using System.Collections.Generic;
using UnityEngine;

namespace TrafficSystem
{
    /// <summary>
    /// A road: its children, in order, are its waypoints. Spawn points among them are named by
    /// their own index.
    /// </summary>
    public class WayRoad : MonoBehaviour
    {
        public List<Transform> waypoints;

        void Awake()
        {
            waypoints = new List<Transform>();
            foreach (Transform child in transform)
            {
                waypoints.Add(child);
            }
        }
    }
}
