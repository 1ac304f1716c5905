/*
 * Runs a floating pickup that the player collects by trigger contact. Weapon pickups add ammo and
 * unlock a slot on WeaponController; item and special pickups apply an effect chosen by index and
 * hide their body. Active marks whether the body can be collected. Renewable pickups show the body
 * again after amountOfTime seconds, and item 10 can also come back through a Spawner contact.
 * Non-permanent pickups are destroyed 20 seconds after Start.
 */
using ControlFreak2.Demos.Characters;
using TrafficSystem;
using UnityEngine;

public class PickUpWeaponScript : MonoBehaviour
{
    [Header("Parameters")]
    public bool Active;
    public PType pickUpType;
    public bool isPermanent;
    public bool isRenewable;
    public int index;

    [Header("Timer")]
    public float amountOfTime;
    /// <summary>
    /// Seconds counted since the body was hidden; reset to 0 when it reappears.
    /// </summary>
    public float timer;

    [Header("Links")]
    public Transform body;
    WeaponController weaponController;
    TrafficSystemManager traffickSystemManager;
    ScoreManager scoreManager;
    HomieScript homieScript;
    PlayerHealth playerHealth;

    [Header("Effects")]
    public GameObject Effect;

    float speed = 4f;
    float height = 0.5f;


    [System.Serializable]
    public enum PType
    {
        Weapon,
        Item,
        Special,
    }

    void Start()
    {
        if (!isPermanent)
        {
            Destroy(this.gameObject,20f);
        }
        scoreManager = FindObjectOfType<ScoreManager>();
        playerHealth = FindObjectOfType<PlayerHealth>();
    }

    void Update()
    {
        if (pickUpType == PType.Weapon || pickUpType == PType.Item || pickUpType == PType.Special)
        {
            Vector3 tempPosition = transform.position;
            // Bobbing sets the world height directly: y runs from 1.5 to 2.5, because sin spans -1
            // to 1, is scaled by 0.5 and offset by 2. One cycle at speed 4 takes about 1.57
            // seconds.
            float newY = Mathf.Sin(Time.time * speed) * height;
            transform.position = new Vector3(tempPosition.x, newY + 2, tempPosition.z);
        }

        // Counts only while the body is hidden and the pickup is renewable. For example, with
        // amountOfTime 5 the body returns about 5 seconds after pickup and the timer restarts at
        // 0.
        if (timer <= amountOfTime && !Active && isRenewable)
        {
            timer += Time.deltaTime;
            if (timer >= amountOfTime)
            {
                body.gameObject.SetActive(true);
                Active = true;
                timer = 0;
            }
        }
    }

    private void PickUpWeapon()
    {
        weaponController = FindObjectOfType<WeaponController>();
        // Adds 20 rounds to slot index, marks it available and destroys the pickup, so weapon
        // pickups never renew.
        weaponController.bulletsCounter[index] += 20;
        weaponController.isAvailable[index] = true;
        weaponController.SetWeaponStatus();
        Destroy(this.gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Weapon pickups check the collider's name, while the item and special pickups below check
        // its tag.
        if (other.name == "Player")
        {
            if (pickUpType == PType.Weapon)
            {
                // Effect is replaced by the spawned instance, so a later weapon contact clones
                // that instance.
                Effect = Instantiate(Effect, new Vector3(gameObject.transform.position.x, 2.6f, gameObject.transform.position.z), Quaternion.Euler(-90, 0, 0));

                // Only weapon slots 1, 2, 3 and 7 are handled.
                if (index == 1)
                {
                    PickUpWeapon();
                }

                if (index == 2)
                {
                    PickUpWeapon();
                }

                if (index == 3)
                {
                    PickUpWeapon();
                }

                if (index == 7)
                {
                    PickUpWeapon();
                }
                // Runs for every weapon index, including slots that added nothing.
                FindObjectOfType<WeaponController>().RefreshBulletCounter();
                AudioController.Play("WeaponChange");
            }
        }

        if (other.CompareTag("Player"))
        {
            // Hidden bodies are ignored, so a pickup cannot be collected again until it renews.
            if (pickUpType == PType.Item && Active)
            {
                Instantiate(Effect, new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 1, gameObject.transform.position.z), Quaternion.Euler(-90, 0, 0));
                AudioController.Play("PickUps");

                // DeactivateBody runs first because it looks up traffickSystemManager, which
                // DecreaseWantedlevel then uses.
                if (index == 10)
                {
                    DeactivateBody();
                    traffickSystemManager.DecreaseWantedlevel();
                }
                // The item money pickup gives 500; the special version below gives 1000.
                if (index == 11)
                {
                    DeactivateBody();
                    scoreManager.money += 500;
                    scoreManager.UpdateMoneyAndGemsAmount();
                }
                if (index == 12)
                {
                    DeactivateBody();
                    playerHealth.HealthBar.value = 100;
                }
                if (index == 13)
                {
                    DeactivateBody();
                    playerHealth.ArmorVest.value = 100;
                }
            }
            if (pickUpType == PType.Special && Active)
            {
                Instantiate(Effect, new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 1, gameObject.transform.position.z), Quaternion.Euler(-90, 0, 0));
                AudioController.Play("PickUps");

                if (index == 10)
                {
                    DeactivateBody();
                    traffickSystemManager.DecreaseWantedlevel();
                }
                if (index == 11)
                {
                    DeactivateBody();
                    scoreManager.money += 1000;
                    scoreManager.UpdateMoneyAndGemsAmount();
                    homieScript = FindObjectOfType<HomieScript>();
                    // Setting dialogCondition to 1 is the special pickup's extra effect, on the
                    // HomieScript found in the scene.
                    homieScript.dialogCondition = 1;
                }
            }
        }

        if (other.name == "Spawner")
        {
            traffickSystemManager = FindObjectOfType<TrafficSystemManager>();
            // Only item 10 reacts to a Spawner, and only after at least one kill.
            if (pickUpType == PType.Item && traffickSystemManager.currentKills > 0 && index == 10)
            {
                ActivateGameObject();
            }
        }
    }

    public void DeactivateBody()
    {
        traffickSystemManager = FindObjectOfType<TrafficSystemManager>();
        body.gameObject.SetActive(false);
        Active = false;
    }

    public void ActivateGameObject()
    {
        // Random.Range with int bounds excludes the upper bound, so randomchance is 0, 1 or 2 and
        // the body shows one time in three.
        int randomchance = Random.Range(0, 3);
        if (randomchance==1)
        {
            body.gameObject.SetActive(true);
            Active = true;
        }
    }
}
