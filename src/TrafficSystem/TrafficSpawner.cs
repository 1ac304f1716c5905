/*
 * Trigger volume that spawns and removes world content as it overlaps tagged colliders. When it
 * enters a spawn marker, it asks that marker's WaypointsScript to instantiate the matching kind of
 * object, each kind gated by its own flag. When a tagged agent leaves it, that agent is told to
 * remove itself, with trafficManager passed in wherever the removal call takes it. Every tag check
 * is a separate if, so each collider is tested against all of them.
 */
using UnityEngine;

namespace TrafficSystem
{
    public class TrafficSpawner : MonoBehaviour
    {
        public bool instantiatePediOnEnter;
        public bool instantiateVehicleOnEnter;
        public bool instantiatePoliceCarOnEnter;
        public bool instantiateSWATCarOnEnter;
        public bool instantiateArmyCarOnEnter;

        public bool instantiateGangsterOnEnter;
        public bool instantiateParkedCarOnEnter;
      
        public bool destroyPediOnExit;
        public bool destroyVehicleOnExit;
        public bool destroyPoliceCarOnExit;
        public bool destroyLawEnforcerOnExit;
        public bool destroyGangsterOnExit;
        public bool destroyParkedOnExit;
        public bool afterKillSpawnPedi;

        [Header("Refrences")]
        public TrafficSystemManager trafficManager;
       
        public void OnTriggerEnter(Collider col)
        {
            if (col.CompareTag("Waypoint"))
            {
                // The tag decides which spawn call runs and the flag decides whether it runs at
                // all; a marker with a matching tag but no WaypointsScript is not checked for.
                if(instantiatePediOnEnter)
                col.GetComponent<WaypointsScript>().Instantiate_Pedestrians();  
            }

            if (col.CompareTag("GangSpawnpoint"))
            {
          if(instantiateGangsterOnEnter)
                col.GetComponent<WaypointsScript>().Instantiate_Gangster();
            }

            if (col.CompareTag("Way"))
            {
                if(instantiateVehicleOnEnter)
                col.GetComponent<WaypointsScript>().Instantiate_Vehicle();
            }

            if (col.CompareTag("PoliceCarSpawnPoint"))
            {
              if(instantiatePoliceCarOnEnter)
                col.GetComponent<WaypointsScript>().Instantiate_LawCar();
            }

            if (col.CompareTag("ParkLots"))
            {
               if(instantiateParkedCarOnEnter)
                col.GetComponent<WaypointsScript>().Instantiate_ParkedCar();
            }
        }

        public void OnTriggerExit(Collider col)
        {
            if (col.CompareTag("Pedestrian"))
            {
                if (destroyPediOnExit)
                    col.GetComponent<Pedestrian>().DestroyPedestrian(trafficManager);
            }

            if(col.CompareTag("RivalGang"))
            {
                if(destroyGangsterOnExit)
                col.GetComponent<RivalGangScript>().DestroyGangster(trafficManager);
            }

            // Moving and parked cars share one path: both are removed through ISMART and both are
            // gated by destroyVehicleOnExit.
            if (col.CompareTag("Vehicle") || col.CompareTag("ParkedCar"))
            {
                if (destroyVehicleOnExit)
                    col.GetComponent<ISMART>().DestroyVehicle(trafficManager);
            }

            // Police cars also use destroyVehicleOnExit, so that one flag controls both civilian
            // and police car removal.
            if(col.CompareTag("PoliceCar"))
            {
                if(destroyVehicleOnExit)
                col.GetComponent<PoliceCar>().DestroyVehicle(trafficManager);
            }

            if(col.CompareTag("Police"))
            {
                // This is the only removal on exit that does not pass trafficManager to the agent.
                if(destroyLawEnforcerOnExit)
                col.GetComponent<LawEnforcement>().DestroyLawEnforcers();
            }
           
        }

    }
}
