using UnityEngine;

public class BulletController : MonoBehaviour
{
    public float Speed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Moves along the bullet's own forward axis at Speed units per second, whatever the frame
        // rate.
        transform.Translate(Vector3.forward * Speed * Time.deltaTime);
    }
}
