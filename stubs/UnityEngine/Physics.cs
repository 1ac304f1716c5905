// Stand-in for Unity's physics, plain: every collider is a sphere at its object's position, a Rigidbody moves its object
// by its velocity each fixed step, triggers report enter, stay and exit, and rays and overlaps test those spheres.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;
        public float radius = 0.5f;

        /// <summary>
        /// Offset and radius ignore the object's scale here, while Unity scales collider size and
        /// center with the transform.
        /// </summary>
        internal Vector3 WorldCenter { get { return transform.position + transform.rotation * center; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
    }

    /// <summary>
    /// Treated as a sphere of radius like every collider here; Unity's capsule height and direction
    /// have no counterpart.
    /// </summary>
    public class CapsuleCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1f;

        public void AddForce(Vector3 force)
        {
            velocity += force * Time.fixedDeltaTime / mass;
        }

        /// <summary>
        /// Empty, since no body is ever put to sleep by the simulation here.
        /// </summary>
        public void WakeUp()
        {
        }

        public void Sleep()
        {
            velocity = Vector3.zero;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        /// <summary>
        /// An unknown name is added and given the next free index here, where Unity returns -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
        }

        static bool Overlap(Collider a, Collider b)
        {
            return (a.WorldCenter - b.WorldCenter).magnitude < a.radius + b.radius;
        }

        internal static void Clear()
        {
            touching.Clear();
        }

        /// <summary>One fixed step: bodies move by their velocity, then triggers are told what they touch.</summary>
        internal static void Simulate(float step)
        {
            // No gravity, drag or collision response: bodies pass through one another, and only
            // trigger messages are sent, never OnCollision ones as in Unity.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!body.isKinematic)
                {
                    body.transform.position += body.velocity * step;
                }
            }
            List<Collider> all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && (a.attachedRigidbody != null || b.attachedRigidbody != null) && Overlap(a, b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var pair in now)
            {
                Tell(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var pair in touching)
            {
                if (!now.Contains(pair) && pair.Item1.isActiveAndEnabled && pair.Item2.isActiveAndEnabled)
                {
                    Tell(pair, "OnTriggerExit");
                }
            }
            touching = now;
        }

        static void Tell((Collider a, Collider b) pair, string message)
        {
            foreach (MonoBehaviour mb in pair.a.GetComponents<MonoBehaviour>())
            {
                if (mb.enabled && pair.a.gameObject.InScene && pair.b.gameObject.InScene)
                {
                    Engine.Send(mb, message, pair.b);
                }
            }
            foreach (MonoBehaviour mb in pair.b.GetComponents<MonoBehaviour>())
            {
                if (mb.enabled && pair.a.gameObject.InScene && pair.b.gameObject.InScene)
                {
                    Engine.Send(mb, message, pair.a);
                }
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Colliders())
            {
                Vector3 toCenter = c.WorldCenter - origin;
                if ((layerMask & 1 << c.gameObject.layer) == 0 || toCenter.magnitude <= c.radius)
                {
                    continue;
                }
                float along = Vector3.Dot(toCenter, dir);
                float missSq = toCenter.sqrMagnitude - along * along;
                if (along < 0 || missSq > c.radius * c.radius)
                {
                    continue;
                }
                float distance = along - Mathf.Sqrt(c.radius * c.radius - missSq);
                if (distance <= best)
                {
                    best = distance;
                    Vector3 point = origin + dir * distance;
                    hitInfo = new RaycastHit { point = point, normal = (point - c.WorldCenter).normalized, distance = distance, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => (c.WorldCenter - position).magnitude <= c.radius + radius).ToArray();
        }
    }
}
