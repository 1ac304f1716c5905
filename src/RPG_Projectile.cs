/*
 * Moves as a pooled physics projectile that finds hits by raycasting, each physics step, from its
 * last position to its current one, so fast movement cannot pass through colliders on HitLayer. On
 * a hit it snaps to the contact point and explodes: the camera shakes, an effect spawns,
 * everything within radius has its health zeroed, and the player loses 30 from armor or health.
 * After a hit, or after half a second with no hit, hideBullet returns it to parentObj inactive so
 * its owner can fire it again.
 */
using UnityEngine;

public class RPG_Projectile : MonoBehaviour
{
    public GameObject impactPrefab;
    public GameObject explosionPrefab;
    public Transform parentObj;
    private Rigidbody thisRigidbody;
    private Collider thisCollider;
    private Vector3 previousPosition;
    public LayerMask HitLayer;

    [Header("Variables")]
    public float radius;
    public bool ignorePrevRotation;

    void Start()
    {
        thisRigidbody = GetComponent<Rigidbody>();
        thisCollider = GetComponent<Collider>();

        previousPosition = transform.position;
    }
    void OnEnable()
    {
        // Reset on every enable because the owner moves a pooled bullet to the fire point before
        // activating it; otherwise the first sweep would start where the bullet was last hidden.
        previousPosition = transform.position;
        transform.GetComponent<Rigidbody>().WakeUp();
        // OnDisable cancels this timer, so a bullet hidden by a hit does not get a late hide on
        // its next shot.
        Invoke("hideBullet", 0.5f);
    }
    void OnDisable()
    {
        transform.GetComponent<Rigidbody>().Sleep();
        CancelInvoke();
    }
    void hideBullet()
    {
        transform.parent = parentObj;
        //ResetTransform
        transform.position = parentObj.transform.position;
        gameObject.SetActive(false);
    }
    void FixedUpdate()
    {
        // Sweep first and then record the position, so each cast covers exactly the last step's
        // movement.
        CheckCollision(previousPosition);
        previousPosition = transform.position;
    }

    void CheckCollision(Vector3 prevPos)
    {
        RaycastHit hit;
        Vector3 direction = transform.position - prevPos;
        Ray ray = new Ray(prevPos, direction);
        // For example, a move from (0,1,0) to (0,1,3) casts 3 units along +Z.
        float dist = Vector3.Distance(transform.position, prevPos);

        if (Physics.Raycast(ray, out hit, dist, HitLayer))
        {
            // Snapping to the contact point keeps the explosion from centering beyond the surface.
            transform.position = hit.point;


            Explode();
        }
    }


    void Explode()
    {
        FindObjectOfType<CameraShake>().ShakeCamera();
        // The effect keeps the impact's x and z but sits at a fixed height of 1.
        Instantiate(explosionPrefab, new Vector3(gameObject.transform.position.x, 1f, gameObject.transform.position.z), Quaternion.Euler(90f, 0f, -180f));
        // No layer mask here, so every collider within radius is checked.
        Collider[] surroundingObject = Physics.OverlapSphere(transform.position, radius);
        foreach (Collider nearby in surroundingObject)
        {
            if (nearby.CompareTag("WaveRivalGang"))
            {
                GangsterWaveAI Gangster = nearby.GetComponent<GangsterWaveAI>();
                if (Gangster != null)
                {
                    Gangster.health = 0;
                    Gangster.DestroyGangster();
                }
            }
            if (nearby.tag != "WaveRivalGang")
            {
                Health _health = nearby.GetComponent<Health>();

                if (_health != null)
                {
                    _health.healthPoints = 0;
                    _health.Damage();
                }
            }
            // Only one branch below runs per hit: with armor 10, armor drops to -20 and health is
            // untouched; with armor 0, health drops by 30.
            if (nearby.CompareTag("Player"))
            {
                PlayerHealth _player = FindObjectOfType<PlayerHealth>();

                if (_player.ArmorVest.value <= 0)
                {
                    _player.HealthBar.value -= 30;
                }
                if (_player.ArmorVest.value > 0)
                {
                    _player.ArmorVest.value -= 30;
                }
                _player.Damage();

            }
        }
        hideBullet();
    }
}
