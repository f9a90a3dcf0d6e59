// Stand-in for Unity's 2D physics: Rigidbody2D moved by its velocity, box and tilemap colliders
// as axis-aligned boxes, Raycast and OverlapCircleAll, and trigger and collision messages after each
// fixed step. As the game's settings have it, queries skip triggers and colliders that hold the
// ray's origin. There is no collision response: bodies are not pushed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size / 2;
        }

        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        internal bool Overlaps(Bounds other) =>
            min.x < other.max.x && other.min.x < max.x && min.y < other.max.y && other.min.y < max.y;

        internal bool Holds(Vector2 point) => min.x < point.x && point.x < max.x && min.y < point.y && point.y < max.y;

        internal float DistanceTo(Vector2 point) =>
            new Vector2(Math.Max(0, Math.Max(min.x - point.x, point.x - max.x)), Math.Max(0, Math.Max(min.y - point.y, point.y - max.y))).magnitude;

        internal static Bounds Union(IEnumerable<Bounds> all)
        {
            Bounds[] boxes = all.ToArray();
            var low = new Vector3(boxes.Min(b => b.min.x), boxes.Min(b => b.min.y));
            var high = new Vector3(boxes.Max(b => b.max.x), boxes.Max(b => b.max.y));
            return new Bounds((low + high) / 2, high - low);
        }

        /// <summary>
        /// Where a ray from outside enters the box, within maxDistance; the normal is that of the
        /// face it enters.
        /// </summary>
        internal bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.NegativeInfinity;
            normal = Vector2.zero;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? direction.x : direction.y;
                float low = axis == 0 ? min.x : min.y;
                float high = axis == 0 ? max.x : max.y;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < low || o > high)
                    {
                        return false;
                    }
                    continue;
                }
                float near = Math.Min((low - o) / d, (high - o) / d);
                exit = Math.Min(exit, Math.Max((low - o) / d, (high - o) / d));
                if (near > distance)
                {
                    distance = near;
                    normal = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d));
                }
            }
            return distance <= exit && distance >= 0 && distance <= maxDistance;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>
        /// The transform's position.
        /// </summary>
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public abstract Bounds bounds { get; }

        /// <summary>
        /// The boxes of this collider that overlap the area.
        /// </summary>
        internal abstract IEnumerable<Bounds> ShapesIn(Bounds area);

        /// <summary>
        /// The nearest shape the ray enters within maxDistance; a shape that holds the origin is
        /// skipped.
        /// </summary>
        internal abstract bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// The transform's scale does not change the size, and its rotation is ignored, unlike
        /// Unity's BoxCollider2D, whose bounds follow both.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, size);

        internal override IEnumerable<Bounds> ShapesIn(Bounds area)
        {
            if (bounds.Overlaps(area))
            {
                yield return bounds;
            }
        }

        internal override bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0;
            normal = Vector2.zero;
            return !bounds.Holds(origin) && bounds.Cast(origin, direction, maxDistance, out distance, out normal);
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Collider2D collider;

        /// <summary>
        /// The body's transform, else the collider's.
        /// </summary>
        public Transform transform => collider == null ? null : collider.attachedRigidbody == null ? collider.transform : collider.attachedRigidbody.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Transform transform;
        public ContactPoint2D[] contacts;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        private static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>();
        private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        private static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 unit = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (Collider2D collider in Queryable(layerMask))
            {
                if (collider.Cast(origin, unit, distance, out float hitDistance, out Vector2 normal) && hitDistance < best.distance)
                {
                    best = new RaycastHit2D { collider = collider, distance = hitDistance, normal = normal, point = origin + unit * hitDistance };
                }
            }
            return best.collider == null ? default : best;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var area = new Bounds(point, new Vector3(2 * radius, 2 * radius));
            return Queryable(layerMask).Where(c => c.ShapesIn(area).Any(s => s.DistanceTo(point) <= radius)).ToArray();
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredPairs.Add(Pair(collider1, collider2));
            }
            else
            {
                ignoredPairs.Remove(Pair(collider1, collider2));
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
            }
            else
            {
                ignoredLayers.Remove((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
            }
        }

        private static IEnumerable<Collider2D> Queryable(int layerMask) =>
            colliders.Where(c => c.isActiveAndEnabled && !c.isTrigger && (layerMask & 1 << c.gameObject.layer) != 0).ToArray();

        private static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) =>
            a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        internal static void Register(Component component)
        {
            if (component is Collider2D collider)
            {
                colliders.Add(collider);
            }
            else if (component is Rigidbody2D body)
            {
                bodies.Add(body);
            }
        }

        internal static void Unregister(Component component)
        {
            if (component is Collider2D collider)
            {
                colliders.Remove(collider);
            }
            else if (component is Rigidbody2D body)
            {
                bodies.Remove(body);
            }
        }

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            ignoredPairs.Clear();
            ignoredLayers.Clear();
            contacts.Clear();
        }

        /// <summary>
        /// One fixed step: bodies move by their velocity, then touching pairs get their messages.
        /// </summary>
        internal static void Simulate(float step)
        {
            // Bodies only drift by their velocity, with no gravity or drag. In Unity a dynamic
            // Rigidbody2D also falls under Physics2D.gravity times its gravityScale.
            foreach (Rigidbody2D body in bodies.ToArray())
            {
                if (body.gameObject.activeInHierarchy)
                {
                    body.position += body.velocity * step;
                }
            }

            Collider2D[] active = colliders.Where(c => c.isActiveAndEnabled).ToArray();
            var touching = new Dictionary<(Collider2D, Collider2D), bool>();
            Rigidbody2D[] owners = active.Select(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < active.Length; i++)
            {
                for (int j = i + 1; j < active.Length; j++)
                {
                    // Pairs on one body, or with no body at all, never touch.
                    if (ReferenceEquals(owners[i], owners[j]))
                    {
                        continue;
                    }
                    (Collider2D a, Collider2D b) = Pair(active[i], active[j]);
                    if (ignoredPairs.Contains((a, b)) ||
                        ignoredLayers.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer))) ||
                        !Touching(a, b))
                    {
                        continue;
                    }
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool wasTouching = contacts.ContainsKey((a, b));
                    touching[(a, b)] = trigger;
                    if (trigger)
                    {
                        Send(a, wasTouching ? "OnTriggerStay2D" : "OnTriggerEnter2D", b);
                        Send(b, wasTouching ? "OnTriggerStay2D" : "OnTriggerEnter2D", a);
                    }
                    else if (!wasTouching)
                    {
                        Send(a, "OnCollisionEnter2D", Collision(a, b));
                        Send(b, "OnCollisionEnter2D", Collision(b, a));
                    }
                }
            }
            foreach (KeyValuePair<(Collider2D, Collider2D), bool> ended in contacts)
            {
                if (ended.Value && !touching.ContainsKey(ended.Key))
                {
                    Send(ended.Key.Item1, "OnTriggerExit2D", ended.Key.Item2);
                    Send(ended.Key.Item2, "OnTriggerExit2D", ended.Key.Item1);
                }
            }
            contacts = touching;
        }

        private static Collider2D Boxed(Collider2D a, Collider2D b) => a is BoxCollider2D ? a : b;

        private static bool Touching(Collider2D a, Collider2D b)
        {
            Collider2D box = Boxed(a, b);
            Collider2D other = box == a ? b : a;
            return box is BoxCollider2D && other.ShapesIn(box.bounds).Any();
        }

        /// <summary>
        /// One contact, its normal pointing from the other collider's touching shapes to self.
        /// </summary>
        private static Collision2D Collision(Collider2D self, Collider2D other)
        {
            Bounds mine = self is BoxCollider2D ? self.bounds : Bounds.Union(self.ShapesIn(other.bounds));
            Bounds theirs = other is BoxCollider2D ? other.bounds : Bounds.Union(other.ShapesIn(mine));
            Vector3 apart = mine.center - theirs.center;
            float overlapX = mine.extents.x + theirs.extents.x - Math.Abs(apart.x);
            float overlapY = mine.extents.y + theirs.extents.y - Math.Abs(apart.y);
            Vector2 normal = overlapX < overlapY ? new Vector2(Math.Sign(apart.x), 0) : new Vector2(0, Math.Sign(apart.y));
            return new Collision2D
            {
                collider = other,
                transform = other.attachedRigidbody == null ? other.transform : other.attachedRigidbody.transform,
                contacts = new[] { new ContactPoint2D { normal = normal } }
            };
        }

        /// <summary>
        /// To the collider's object, and to its body's object where that is another.
        /// </summary>
        private static void Send(Collider2D receiver, string message, object argument)
        {
            if (receiver.destroyed || !receiver.gameObject.activeInHierarchy)
            {
                return;
            }
            receiver.gameObject.SendMessage(message, argument);
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject)
            {
                body.gameObject.SendMessage(message, argument);
            }
        }
    }
}
