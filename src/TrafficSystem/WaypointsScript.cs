/*
 * Spawns traffic-system objects at this waypoint's position and rotation, each only while
 * TrafficSystemManager reports that kind below its limit, and then raises the matching count.
 * Pedestrians and moving vehicles get the parent's WayRoad and start at the index parsed from this
 * waypoint's name. Vehicles and parked cars are not spawned while a vehicle stands in the trigger.
 */
using UnityEngine;
using ControlFreak2.Demos.Characters;
namespace TrafficSystem
{
    public class WaypointsScript : MonoBehaviour
    {
        public TrafficSystemManager manager;
        public bool waypointOccupied = false;

        public void Instantiate_Pedestrians()
        {
            if (manager.CanSpawnPedestrians())
            {
                GameObject ped = Instantiate(manager.Get_Pedestrian(), transform.position, transform.rotation);

                // Integer Range(0, 2) yields 0 or 1, so about half the pedestrians walk the road
                // in reverse.
                int num = UnityEngine.Random.Range(0, 2);

                //Sets the ped's waypoint road, index and direction.
                int idx;
                // A name that is not a number leaves idx at 0, so the spawn starts from waypoint
                // 0.
                int.TryParse(this.gameObject.name, out idx);
                // The waypoint must be a child of an object that holds a WayRoad.
                ped.GetComponent<Pedestrian>().Waypoints = gameObject.transform.parent.gameObject.GetComponent<WayRoad>();
                ped.GetComponent<Pedestrian>().currentWaypoint = idx;
                
                if (num == 0)
                {
                    ped.GetComponent<Pedestrian>().reverseDirection = true;
                    ped.GetComponent<Pedestrian>().currentWaypoint = idx;
                }
                if (num == 1)
                {
                    ped.GetComponent<Pedestrian>().reverseDirection = false;
                    ped.GetComponent<Pedestrian>().currentWaypoint = idx;
                }                
                manager.curPedSpawned++;
            }
        }

        public void Instantiate_Gangster()
        {
            if (manager.CanSpawnGangster())
            {
                Instantiate(manager.Get_Gungster(), transform.position, transform.rotation);
                manager.curGangsterSpawned++;
            }
        }

        public void Instantiate_LawCar()
        {
            if (manager.CanSpawnLawCar())
            {
                Instantiate(manager.Get_Law_Car(), transform.position, transform.rotation);
                manager.curLawCarsSpawned++;
            }
        }

        public void Instantiate_Vehicle()
        {
            if (manager.CanSpawnVehicles() && waypointOccupied == false)
            {
                GameObject veh = Instantiate(manager.Get_Vehicle(), transform.position, transform.rotation);

                //Sets the vehicle's waypoint road and index.
                int idx;
                int.TryParse(this.gameObject.name, out idx);
                // Same name-to-index rule as for pedestrians, but vehicles get no direction
                // choice.
                veh.GetComponent<ISMART>().Waypoints = gameObject.transform.parent.gameObject.GetComponent<WayRoad>();
                veh.GetComponent<ISMART>().currentWaypoint = idx;
                manager.curVehicleSpawned++;
            }
        }
        public void Instantiate_ParkedCar()
        {
            if (manager.CanSpawnParkedCar() && waypointOccupied == false)
            {
                Instantiate(manager.Get_ParkedCar_Car(), transform.position, transform.rotation);               
                manager.curParkedCarSpawned++;
            }
        }
        /// <summary>
        /// The point counts as blocked while a vehicle stays in the trigger, until one leaves it.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            if (other.CompareTag("Vehicle"))
            {
                waypointOccupied = true;
            }
        }

        void OnTriggerExit(Collider other)
        {
            // With two vehicles inside, one leaving clears the flag until the other's next
            // OnTriggerStay sets it again.
            if (other.CompareTag("Vehicle"))
            {
                waypointOccupied = false;
            }
        }
    }
}
