// Stand-in for the game engine's API (not the engine): 2D colliders, bodies, queries and the physics step.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>
        /// Without an override a collider's bounds here are an empty box at its transform position,
        /// unlike Unity, which sizes bounds from the collider's shape.
        /// </summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// Rotation is ignored here, unlike Unity, whose bounds grow to enclose a rotated box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0);
                return new Bounds(center, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0));
            }
        }

        protected internal override void OnAdded()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            size = sr && sr.sprite ? sr.sprite.size : Vector2.one;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform
        {
            get { return collider ? collider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider;
        }
    }

    public static class Physics2D
    {
        const float Epsilon = 0.01f;
        static List<(Collider2D, Collider2D)> contacts = new List<(Collider2D, Collider2D)>();
        static List<(Collider2D, Collider2D)> triggers = new List<(Collider2D, Collider2D)>();

        /// <summary>
        /// Trigger colliders are skipped and every collider is treated as its axis-aligned bounds,
        /// unlike Unity, whose 2D queries hit triggers by default and follow each shape.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            RaycastHit2D best = new RaycastHit2D();
            best.distance = float.PositiveInfinity;
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in SolidColliders())
            {
                Bounds b = c.bounds;
                float enter;
                if (origin.x >= b.min.x && origin.x <= b.max.x && origin.y >= b.min.y && origin.y <= b.max.y)
                    enter = 0;
                else if (dir == Vector2.zero || !RayEntersBox(origin, dir, b, out enter))
                    continue;
                if (enter <= distance && enter < best.distance)
                {
                    best.collider = c;
                    best.distance = enter;
                    best.point = origin + dir * enter;
                }
            }
            if (!best.collider)
                best.distance = 0;
            return best;
        }

        /// <summary>
        /// The angle is ignored and triggers are left out, unlike Unity, which rotates the box by
        /// angle and by default also returns triggers; boxes that only touch are not counted here.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            Bounds box = new Bounds(point, size);
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D c in SolidColliders())
            {
                if (Overlap(box, c.bounds, 0) > 0 && Overlap(box, c.bounds, 1) > 0)
                    result.Add(c);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Bodies only slide along each axis until blocked, and only the enter messages and
        /// OnTriggerStay2D are sent, unlike Unity, which also sends OnCollisionStay2D and the exit
        /// messages.
        /// </summary>
        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled)
                    colliders.Add(c);
            }

            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                rb.velocity = rb.velocity + new Vector2(0, -9.81f * rb.gravityScale * dt);
                Move(rb, colliders, 0, rb.velocity.x * dt);
                Move(rb, colliders, 1, rb.velocity.y * dt);
            }

            Rigidbody2D[] bodies = new Rigidbody2D[colliders.Count];
            Bounds[] boxes = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                boxes[i] = colliders[i].bounds;
            }
            List<(Collider2D, Collider2D)> newContacts = new List<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> newTriggers = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((!bodies[i] && !bodies[j]) || bodies[i] == bodies[j])
                        continue;
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        if (Overlap(boxes[i], boxes[j], 0) >= -Epsilon && Overlap(boxes[i], boxes[j], 1) >= -Epsilon)
                            newContacts.Add((a, b));
                    }
                    else if (Overlap(boxes[i], boxes[j], 0) > 0 && Overlap(boxes[i], boxes[j], 1) > 0)
                    {
                        newTriggers.Add((a, b));
                    }
                }
            }

            foreach ((Collider2D a, Collider2D b) in newContacts)
            {
                if (contacts.Contains((a, b)) || contacts.Contains((b, a)))
                    continue;
                SendToSides(a, b, "OnCollisionEnter2D", new Collision2D { collider = b, gameObject = BodyObject(b) },
                    new Collision2D { collider = a, gameObject = BodyObject(a) });
            }
            foreach ((Collider2D a, Collider2D b) in newTriggers)
            {
                if (!triggers.Contains((a, b)) && !triggers.Contains((b, a)))
                    SendToSides(a, b, "OnTriggerEnter2D", b, a);
                SendToSides(a, b, "OnTriggerStay2D", b, a);
            }
            contacts = newContacts;
            triggers = newTriggers;
        }

        static IEnumerable<Collider2D> SolidColliders()
        {
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && !c.isTrigger)
                    yield return c;
            }
        }

        static void Move(Rigidbody2D rb, List<Collider2D> colliders, int axis, float delta)
        {
            if (delta == 0)
                return;
            float dir = Mathf.Sign(delta);
            bool blocked = false;
            foreach (Collider2D own in colliders)
            {
                if (own.isTrigger || !IsPartOf(own.transform, rb.transform))
                    continue;
                Bounds ob = own.bounds;
                foreach (Collider2D other in colliders)
                {
                    if (other.isTrigger || IsPartOf(other.transform, rb.transform))
                        continue;
                    Bounds b = other.bounds;
                    if (Overlap(ob, b, 1 - axis) <= Epsilon)
                        continue;
                    float gap = dir > 0 ? Get(b.min, axis) - Get(ob.max, axis) : Get(b.max, axis) - Get(ob.min, axis);
                    if (gap * dir >= -Epsilon && gap * dir <= delta * dir)
                    {
                        delta = gap;
                        blocked = true;
                    }
                }
            }
            Vector3 position = rb.transform.position;
            Vector2 velocity = rb.velocity;
            if (axis == 0)
            {
                position.x += delta;
                if (blocked)
                    velocity.x = 0;
            }
            else
            {
                position.y += delta;
                if (blocked)
                    velocity.y = 0;
            }
            rb.transform.position = position;
            rb.velocity = velocity;
        }

        static bool RayEntersBox(Vector2 origin, Vector2 dir, Bounds b, out float enter)
        {
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = Get(b.min, axis);
                float hi = Get(b.max, axis);
                if (d == 0)
                {
                    if (o < lo || o > hi)
                    {
                        enter = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            enter = tmin;
            return tmin >= 0 && tmin <= tmax;
        }

        static float Overlap(Bounds a, Bounds b, int axis)
        {
            return Mathf.Min(Get(a.max, axis), Get(b.max, axis)) - Mathf.Max(Get(a.min, axis), Get(b.min, axis));
        }

        static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        static bool IsPartOf(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                    return true;
            }
            return false;
        }

        static GameObject BodyObject(Collider2D c)
        {
            Rigidbody2D rb = c.attachedRigidbody;
            return rb ? rb.gameObject : c.gameObject;
        }

        static void SendToSides(Collider2D a, Collider2D b, string message, object toA, object toB)
        {
            HashSet<GameObject> sent = new HashSet<GameObject>();
            foreach (GameObject go in new[] { a.gameObject, BodyObject(a) })
            {
                if (sent.Add(go))
                    go.SendMessage(message, toA);
            }
            foreach (GameObject go in new[] { b.gameObject, BodyObject(b) })
            {
                if (sent.Add(go))
                    go.SendMessage(message, toB);
            }
        }
    }
}
