using UnityEngine;

/// <summary>
/// Sits on a car's child trigger tagged VehicleCollider: reports the car's speed to the people it
/// rams and passes bullet damage on to the car's Health.
/// </summary>
public class CollisionDetectionScript : MonoBehaviour
{
    [Header("Variables")]
    public float speed;
    public float damageDealing;

    public void CheckCurrentSpeed()
    {
        speed = transform.parent.GetComponent<Rigidbody>().velocity.magnitude;
    }

    public void CallhealthMethod()
    {
        Health health = transform.parent.GetComponent<Health>();
        health.damageDealing = damageDealing;
        health.Damage();
    }
}
