/*
 * Holds the spawning limits and wanted-level state for the traffic system. It hands spawners a
 * random prefab of each kind and says whether each kind is below its limit; WaypointsScript raises
 * the current counts after each spawn. Kills feed a wanted level of star tiers 0 to 4. Wantedlevel
 * maps currentKills to a star index, law-car limit and types, bribe price and music, and mirrors
 * the stars into ShopScript.starts. DecreaseWantedlevel drops one tier by resetting the kill
 * count, and StarAction blinks the new star whenever the tier changes.
 */
using UnityEngine;
using System;
using System.Collections;
using TMPro;
using ControlFreak2.Demos.Characters;
using ControlFreak2.Demos;

namespace TrafficSystem
{
    public class TrafficSystemManager : MonoBehaviour
    {
        public GameObject waypoint;
        [Header("NPC list")]
        public GameObject[] vehicles;
        public GameObject[] pedestrians;
        public GameObject[] Gangster;
        public GameObject[] Law_Car;
        public GameObject[] parkedCar;
        [Header("Wanted Stars")]
        public GameObject[] stars;
        /// <summary>
        /// Index of the highest lit star, 0 to 4. previousIndex is the tier StarAction last
        /// animated and lets it skip repeats.
        /// </summary>
        public int starsIndex;
        public int previousIndex;

        [Header("Max Spawned")]
        public int maxCarSpawnLimit;
        public int maxPedSpawnLimit, maxLawCarsSpawnLimit, maxGangsterSpawnLimit, maxParkedCarSpawnLimit;

        [Header("Current Spawned")]
        public int curVehicleSpawned;
        public int curPedSpawned, curLawCarsSpawned, curGangsterSpawned, curParkedCarSpawned;

        /// <summary>
        /// currentKills runs from 0 to 40. typesOfLawCars limits Get_Law_Car to the first 1, 2 or 3
        /// entries of Law_Car.
        /// </summary>
        public int currentKills, typesOfLawCars;

        [Header("MSC")]
        public GameObject Camera;
        private CameraScript PlayerStatus;
        private ShopScript shopScript;
        public TextMeshProUGUI priceForHead;

        private float DelayTime = 0.5f;

        void Start()
        {
            PlayerStatus = Camera.GetComponent<CameraScript>();
            shopScript = FindObjectOfType<ShopScript>();
            // Found by name, so the scene must contain an object called PriceForHeadText with a
            // TextMeshProUGUI.
            priceForHead = GameObject.Find("PriceForHeadText").GetComponent<TextMeshProUGUI>();

            //This is just to set all the usual parameters
            if (PlayerPrefs.GetInt("PedSpawnLimit") != 0)
            {
                // The car and parked-car limits fall back to the current Inspector values if their
                // keys are missing.
                maxCarSpawnLimit = PlayerPrefs.GetInt("CarSpawnLimit", maxCarSpawnLimit);
                maxParkedCarSpawnLimit = PlayerPrefs.GetInt("ParkedCarSpawnLimit", maxParkedCarSpawnLimit);
                maxPedSpawnLimit = PlayerPrefs.GetInt("PedSpawnLimit");
            }
        }

        public GameObject Get_Vehicle()
        {
            // Integer Random.Range excludes the upper bound, so every element can be picked. An
            // empty array makes it return 0 and the index throw.
            int idx = UnityEngine.Random.Range(0, vehicles.Length);
            return vehicles[idx];
        }

        public GameObject Get_Pedestrian()
        {
            int idx = UnityEngine.Random.Range(0, pedestrians.Length);
            return pedestrians[idx];
        }

        public GameObject Get_Gungster()
        {
            int idx = UnityEngine.Random.Range(0, Gangster.Length);
            return Gangster[idx];
        }

        public GameObject Get_Law_Car()
        {            
            // Picks among the first typesOfLawCars entries only, so that value must not exceed
            // Law_Car.Length.
            return Law_Car[UnityEngine.Random.Range(0, typesOfLawCars)];            
        }

        public GameObject Get_ParkedCar_Car()
        {
            int idx = UnityEngine.Random.Range(0, parkedCar.Length);
            return parkedCar[idx];
        }

        /// <summary>
        /// Each CanSpawn check is a strict less-than, so a limit of 0 blocks that kind entirely.
        /// </summary>
        public bool CanSpawnVehicles()
        {
            if (curVehicleSpawned < maxCarSpawnLimit)
            {
                return true;
            }
            return false;
        }

        public bool CanSpawnPedestrians()
        {
            if (curPedSpawned < maxPedSpawnLimit)
            {
                return true;
            }
            return false;
        }

        public bool CanSpawnGangster()
        {
            if (curGangsterSpawned < maxGangsterSpawnLimit)
            {
                return true;
            }
            return false;
        }

        public bool CanSpawnLawCar()
        {
            if (curLawCarsSpawned < maxLawCarsSpawnLimit)
            {
                return true;
            }
            return false;
        }

        public bool CanSpawnParkedCar()
        {
            if (curParkedCarSpawned < maxParkedCarSpawnLimit)
            {
                return true;
            }
            return false;
        }

        public void AddKillsToCounter()
        {
            // Kills stop at 40, the top tier, but Wantedlevel still reruns on every call.
            if (currentKills < 40)
            {
                currentKills++;
            }           
            Wantedlevel();
        }

        public void Wantedlevel()
        {
            // The zero state hides every HUD and shop star, stops law-car spawning, sets the price
            // text to 0 and returns to MusicTrack_2. It also removes star pickups and makes police
            // and police cars run away, but leaves starsIndex unchanged.
            if (currentKills == 0)
            {
                for (int h = 0; h < stars.Length; h++)
                {
                    stars[h].SetActive(false);
                    shopScript.starts[h].SetActive(false);
                    maxLawCarsSpawnLimit = 0;
                    priceForHead.text = 0.ToString();
                    if (AudioController.IsPlaying("MusicTrack_2") == false)
                    {
                        AudioController.PlayMusic("MusicTrack_2", 1.0f, 0.0f, 0.0f);
                    }
                }
                GameObject[] starPickUps = GameObject.FindGameObjectsWithTag("PickUpStar");
                foreach (GameObject starPickUp in starPickUps)
                {
                    starPickUp.GetComponent<PickUpWeaponScript>().DeactivateBody();
                }
                GameObject[] officers = GameObject.FindGameObjectsWithTag("Police");
                foreach (GameObject officer in officers)
                {
                    officer.GetComponent<LawEnforcement>().runAway = true;
                }
                GameObject[] policeCars = GameObject.FindGameObjectsWithTag("PoliceCar");
                foreach (GameObject policeCar in policeCars)
                {
                    policeCar.GetComponent<PoliceCar>().runAway = true;
                }

            }
            // Only this tier switches to MusicTrack_4; higher tiers keep whatever is playing.
            if (currentKills > 0 && currentKills <= 10)
            {
                starsIndex = 0;
                stars[0].SetActive(true);
                shopScript.starts[0].SetActive(true);
                maxLawCarsSpawnLimit = 2;
                typesOfLawCars = 1;
                priceForHead.text = 500.ToString();
                if (AudioController.IsPlaying("MusicTrack_4") == false)
                {
                    AudioController.PlayMusic("MusicTrack_4", 1.0f, 0.0f, 0.0f);
                }
            }
            // These tier checks are not exclusive, so each later match overwrites the earlier one.
            // With 25 kills the >10 block sets index 1 and 700, then the >20 block sets index 2,
            // limit 8 and 900, which stand.
            if (currentKills > 10)
            {
                starsIndex = 1;
                maxLawCarsSpawnLimit = 4;
                typesOfLawCars = 2;
                priceForHead.text = 700.ToString();
            }
            if (currentKills > 20)
            {
                starsIndex = 2;
                maxLawCarsSpawnLimit = 8;
                typesOfLawCars = 2;
                priceForHead.text = 900.ToString();
            }
            if (currentKills > 30)
            {
                starsIndex = 3;
                maxLawCarsSpawnLimit = 9;
                typesOfLawCars = 2;
                priceForHead.text = 1100.ToString();
            }
            if (currentKills >= 40)
            {
                starsIndex = 4;
                maxLawCarsSpawnLimit = 10;
                typesOfLawCars = 3;
                priceForHead.text = 1500.ToString();
            }
            // Tier 0's star was lit above. Higher tiers light only their own star here.
            if (starsIndex != 0 )
            {
                stars[starsIndex].SetActive(true);
                shopScript.starts[starsIndex].SetActive(true);
            }
            // Started on every call, but it does nothing unless starsIndex differs from
            // previousIndex.
            StartCoroutine(StarAction());
        }

       /// <summary>
       /// Drops one tier by setting kills to the lowest count of the tier below, then recomputes.
       /// At starsIndex 3 (31 to 39 kills) kills become 21, tier 2, price 900. At index 1 they
       /// become 1, tier 0, and at index 0 they become 0 and all stars go dark.
       /// </summary>
       public void DecreaseWantedlevel()
        {
            if (starsIndex == 0)
            {
                currentKills = 0;
                DeactivateAllStars();
                
            }else if (starsIndex == 1)
            {
                currentKills = 1 ;
                
            }else if (starsIndex == 2)
            {
                currentKills = 11;
            }
            else if (starsIndex == 3)
            {
                currentKills = 21;
            }
            else if (starsIndex == 4)
            {
                currentKills = 31;
            }
            
            Wantedlevel();
        }

        public void DeactivateAllStars()
        {
            for (int h = 0; h < stars.Length; h++)
            {
                stars[h].SetActive(false);
            }
            // Walks shopScript.starts by its own length, unlike Wantedlevel and StarAction, which
            // index it with the HUD stars' indices.
            for (int h = 0; h < shopScript.starts.Length; h++)
            {
                shopScript.starts[h].SetActive(false);
            }
        }

        IEnumerator StarAction()
        {            
            // On a tier change, stars from the new index upward are hidden on both the HUD and the
            // shop, so a drop also clears the higher stars. The shop star lights at once, while
            // the HUD star blinks on and off twice at 0.5 s steps. After 2.5 s it stays lit only
            // if kills remain.
            if (starsIndex != previousIndex)
            {
                previousIndex = starsIndex;

                for (int h = starsIndex; h < stars.Length; h++)
                {
                    stars[h].SetActive(false);
                    shopScript.starts[h].SetActive(false);
                }
                shopScript.starts[starsIndex].SetActive(true);
                stars[starsIndex].SetActive(false);

                yield return new WaitForSeconds(DelayTime);
                stars[starsIndex].SetActive(true);
                yield return new WaitForSeconds(DelayTime);
                stars[starsIndex].SetActive(false);
                yield return new WaitForSeconds(DelayTime);
                stars[starsIndex].SetActive(true);
                yield return new WaitForSeconds(DelayTime);
                stars[starsIndex].SetActive(false);
                yield return new WaitForSeconds(DelayTime);
                if(currentKills > 0)
                {
                    stars[starsIndex].SetActive(true);
                }                     
            }
        }       
    }
}
