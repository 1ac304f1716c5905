/*
 * Timed explosive that can be re-enabled: each enable resets a 3-second fuse and schedules a hide
 * at 3.5 seconds, Update detonates once when the fuse runs out, and disabling returns it to
 * parentObj. Explode shakes the camera, spawns the effect, damages everything in radius, then
 * hides the grenade, and the OnDisable that follows cancels the pending hide.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
    public float delay = 3.0f;
    float countdown;
    bool hasExploded;
    public float radius;
    public GameObject explosionEffect;
    
    public Transform parentObj = default;
    private void Start()
    {
        ResetGranade();
    }

    void OnEnable()
    {
        ResetGranade();
        transform.GetComponent<Rigidbody>().WakeUp();
        Invoke("hideBullet", 3.5f);
    }
    void OnDisable()
    {
        transform.parent = parentObj;
        transform.GetComponent<Rigidbody>().Sleep();
        CancelInvoke();
    }

    void hideBullet()
    {
        transform.parent = parentObj;
        this.gameObject.SetActive(false);
    }
    void ResetGranade()
    {
        // Delay is forced back to 3 on every reset, so an inspector value for delay does not
        // change the fuse.
        delay = 3.0f;
        countdown = delay;
        hasExploded = false;
    }

    void Update()
    {
        countdown -= Time.deltaTime;
        if ((countdown <= 0) && (hasExploded == false))
        {
            Explode();
            hasExploded = true;
        }
    }

    void Explode()
    {
        FindObjectOfType<CameraShake>().ShakeCamera();
        Instantiate(explosionEffect, new Vector3(gameObject.transform.position.x,
            1, gameObject.transform.position.z),
         Quaternion.Euler(90, 0, -180));
        //EXPLOSION EFFECT
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
        // Wave gangsters are killed through DestroyGangster; any other collider with Health,
        // including one tagged Player, has its health zeroed before Damage runs.
        foreach (Collider nearbyObject in colliders)
        {
            //GANGSTER WAVE
            if (nearbyObject.CompareTag("WaveRivalGang"))
            {
                GangsterWaveAI wave = nearbyObject.GetComponent<GangsterWaveAI>();
                if (wave != null)
                {
                    wave.health = 0f;
                    wave.DestroyGangster();
                }
            }
            //RANDOM CARS
            if (nearbyObject.tag != "WaveRivalGang")
            {
                Health health = nearbyObject.GetComponent<Health>();
                if (health != null)
                {
                    health.healthPoints = 0;
                    health.Damage();
                }
            }
            //PLAYER
            if (nearbyObject.CompareTag("Player"))
            {
                // Armor is tested before it is reduced, so armor 20 drops to -10 without touching
                // health, while armor 0 takes 30 off health.
                PlayerHealth playerHealth = FindObjectOfType<PlayerHealth>();
                //ARMOR VEST VALUES CHANGES
                if (playerHealth.ArmorVest.value <= 0)
                {
                    playerHealth.HealthBar.value -= 30;
                }

                if (playerHealth.ArmorVest.value > 0)
                {
                    playerHealth.ArmorVest.value -= 30;
                }
                playerHealth.Damage();

            }
        }
        hideBullet();
    }
}
