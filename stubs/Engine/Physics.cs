// Stand-in for Unity's engine: physics (trigger contacts between capsule colliders; there is no collision world, so casts hit nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }

    public class Rigidbody : Component
    {
    }

    public static class Physics
    {
        public const int AllLayers = -1;

        static HashSet<KeyValuePair<Collider, Collider>> s_contacts = new HashSet<KeyValuePair<Collider, Collider>>();

        // Run by the EngineLoop each frame: OnTriggerEnter to both objects when a trigger starts to overlap another
        // collider (one side with a Rigidbody, not the same one), OnTriggerExit when they part.
        internal static void SendTriggers()
        {
            var colliders = new List<CapsuleCollider>();
            foreach (GameObject go in EngineLoop.s_objects.ToArray())
            {
                if (go.IsLive)
                {
                    // Only capsule colliders take part, so other collider types never get trigger
                    // messages here. In Unity any collider shape can send them.
                    colliders.AddRange(go.m_components.FindAll(c => c is CapsuleCollider && ((Collider)c).enabled).ConvertAll(c => (CapsuleCollider)c));
                }
            }
            List<Rigidbody> bodies = colliders.ConvertAll(c => c.GetComponentInParent<Rigidbody>());
            var contacts = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CapsuleCollider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && Overlap(a, b))
                    {
                        var pair = new KeyValuePair<Collider, Collider>(a, b);
                        contacts.Add(pair);
                        if (!s_contacts.Contains(pair))
                        {
                            Send(pair, "OnTriggerEnter");
                        }
                    }
                }
            }
            foreach (var pair in s_contacts)
            {
                if (!contacts.Contains(pair) && colliders.Contains((CapsuleCollider)pair.Key) && colliders.Contains((CapsuleCollider)pair.Value))
                {
                    Send(pair, "OnTriggerExit");
                }
            }
            s_contacts = contacts;
        }

        static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            Send(pair.Key, pair.Value, message);
            Send(pair.Value, pair.Key, message);
        }

        static void Send(Collider self, Collider other, string message)
        {
            foreach (Component c in self.m_gameObject.m_components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_destroyed)
                {
                    Messages.Send(c, message, other);
                }
            }
        }

        // Capsules (along their local Y) overlap when their axis segments come closer than the two radii.
        static bool Overlap(CapsuleCollider a, CapsuleCollider b)
        {
            Vector3 p1, d1, p2, d2;
            float r1 = Segment(a, out p1, out d1), r2 = Segment(b, out p2, out d2);
            Vector3 r = p1 - p2;
            float e1 = Vector3.Dot(d1, d1), e2 = Vector3.Dot(d2, d2), m = Vector3.Dot(d1, d2), c = Vector3.Dot(d1, r), f = Vector3.Dot(d2, r);
            float s = 0f, t = 0f;
            if (e1 > 1e-6f && e1 * e2 - m * m > 1e-6f)
            {
                s = Mathf.Clamp01((m * f - c * e2) / (e1 * e2 - m * m));
            }
            if (e2 > 1e-6f)
            {
                t = (m * s + f) / e2;
                if (t < 0f || t > 1f)
                {
                    t = Mathf.Clamp01(t);
                    s = e1 > 1e-6f ? Mathf.Clamp01((m * t - c) / e1) : 0f;
                }
            }
            else if (e1 > 1e-6f)
            {
                s = Mathf.Clamp01(-c / e1);
            }
            return (p1 + d1 * s - (p2 + d2 * t)).magnitude <= r1 + r2;
        }

        // The capsule's axis in world space (start and direction) and its world radius.
        static float Segment(CapsuleCollider c, out Vector3 start, out Vector3 dir)
        {
            Transform t = c.transform;
            Vector3 scale = t.lossyScale;
            float radius = c.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            float half = Mathf.Max(c.height * 0.5f * Mathf.Abs(scale.y) - radius, 0f);
            Vector3 axis = t.rotation * Vector3.up;
            start = t.TransformPoint(c.center) - axis * half;
            dir = axis * (2f * half);
            return radius;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
