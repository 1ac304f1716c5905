using ControlFreak2;
using UnityEngine;

namespace TrafficSystem
{
    /// <summary>
    /// The player's driving, while enabled: the move stick's vertical axis speeds the car up or
    /// backs it, the horizontal axis steers. Without wheels it drives through the Rigidbody's velocity.
    /// </summary>
    public class CarController : MonoBehaviour
    {
        [Header("Variables")]
        public float maxSpeed = 30f;
        public float acceleration = 2f;
        public float turnSpeed = 120f;
        private float currentSpeed;
        private bool wheelsDisabled;
        private Rigidbody rb;

        void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (!wheelsDisabled)
            {
                float steer = CF2Input.GetAxis("Horizontal");
                float gas = CF2Input.GetAxis("Vertical");

                currentSpeed = Mathf.Lerp(currentSpeed, gas * maxSpeed, acceleration * Time.deltaTime);
                // Turning scales with speed, so a standing car does not turn and reversing turns
                // the other way.
                float turn = steer * turnSpeed * (currentSpeed / maxSpeed) * Time.deltaTime;
                transform.rotation = transform.rotation * Quaternion.Euler(0, turn, 0);
                rb.velocity = transform.forward * currentSpeed;
            }
        }

        void OnDisable()
        {
            currentSpeed = 0;
            if (rb != null)
            {
                rb.velocity = Vector3.zero;
            }
        }

        /// <summary>
        /// The car is wrecked: it stops and does not drive again.
        /// </summary>
        public void DisableWheels()
        {
            wheelsDisabled = true;
            currentSpeed = 0;
            rb.velocity = Vector3.zero;
        }
    }
}
