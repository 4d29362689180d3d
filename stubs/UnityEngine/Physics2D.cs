// Stand-in for Unity's 2D physics (UnityEngine.Physics2D, Rigidbody2D, Collider2D, CircleCollider2D,
// BoxCollider2D, Collision2D, RaycastHit2D, LayerMask): bodies move at each fixed step, overlapping
// circles and axis-aligned boxes send trigger or collision messages, and casts test the same
// shapes. No collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public RigidbodyType2D bodyType;
        public bool simulated = true;

        [NonSerialized] internal Vector2 force;
        [NonSerialized] internal Vector2? target;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }

        public void MovePosition(Vector2 position) { target = position; }

        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) return;
            if (target.HasValue)
            {
                position = target.Value;
                target = null;
            }
            else
            {
                if (bodyType == RigidbodyType2D.Dynamic)
                {
                    velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                    velocity *= 1f / (1f + drag * dt);
                }
                position += velocity * dt;
            }
            if (angularVelocity != 0f) rotation += angularVelocity * dt;
            force = Vector2.zero;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        internal virtual bool Overlaps(Collider2D other) { return false; }
        internal virtual bool ContainsPoint(Vector2 p) { return false; }
        // Distance along the ray to the shape grown by radius, or -1.
        internal virtual float Cast(Vector2 origin, Vector2 direction, float radius, out Vector2 normal) { normal = Vector2.zero; return -1f; }
        internal virtual Vector2 ClosestPoint(Vector2 p) { return Center; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }

        internal override bool Overlaps(Collider2D other)
        {
            CircleCollider2D circle = other as CircleCollider2D;
            if (circle != null) return (Center - circle.Center).magnitude <= WorldRadius + circle.WorldRadius;
            return other.Overlaps(this);
        }

        internal override bool ContainsPoint(Vector2 p) { return (p - Center).magnitude <= WorldRadius; }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 d = p - Center;
            return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
        }

        internal override float Cast(Vector2 origin, Vector2 direction, float radius, out Vector2 normal)
        {
            float r = WorldRadius + radius;
            Vector2 m = origin - Center;
            normal = m.normalized;
            float c = Vector2.Dot(m, m) - r * r;
            if (c <= 0f) return 0f;
            float b = Vector2.Dot(m, direction);
            if (b > 0f) return -1f;
            float disc = b * b - c;
            if (disc < 0f) return -1f;
            float t = -b - Mathf.Sqrt(disc);
            normal = (m + direction * t).normalized;
            return t;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// Boxes stay axis-aligned in this stub: HalfSize and the overlap, point and cast tests
        /// ignore the transform's rotation, while Unity's BoxCollider2D turns with its object.
        /// </summary>
        internal Vector2 HalfSize
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2f; }
        }

        internal override bool Overlaps(Collider2D other)
        {
            Vector2 h = HalfSize, c = Center;
            BoxCollider2D box = other as BoxCollider2D;
            if (box != null)
            {
                Vector2 oh = box.HalfSize, oc = box.Center;
                return Mathf.Abs(c.x - oc.x) <= h.x + oh.x && Mathf.Abs(c.y - oc.y) <= h.y + oh.y;
            }
            CircleCollider2D circle = other as CircleCollider2D;
            if (circle != null) return (ClosestPoint(circle.Center) - circle.Center).magnitude <= circle.WorldRadius;
            return false;
        }

        internal override bool ContainsPoint(Vector2 p)
        {
            Vector2 h = HalfSize, c = Center;
            return Mathf.Abs(p.x - c.x) <= h.x && Mathf.Abs(p.y - c.y) <= h.y;
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 h = HalfSize, c = Center;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        internal override float Cast(Vector2 origin, Vector2 direction, float radius, out Vector2 normal)
        {
            Vector2 h = HalfSize + new Vector2(radius, radius), c = Center;
            normal = Vector2.zero;
            float tMin = 0f, tMax = float.PositiveInfinity;
            float[] o = { origin.x - c.x, origin.y - c.y }, d = { direction.x, direction.y }, half = { h.x, h.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (Mathf.Abs(o[axis]) > half[axis]) return -1f;
                    continue;
                }
                float t1 = (-half[axis] - o[axis]) / d[axis], t2 = (half[axis] - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        // Unity's built-in layers, and each new name the next free layer from 8 on.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for any name the project has not set up as a layer; here an unknown
            // name takes the next free layer from 8, and -1 comes only once all 24 of layers 8 to
            // 31 are named.
            for (int i = 0; i < 32; i++)
                if (names[i] == layerName || (i < builtIn.Length && builtIn[i] == layerName)) return i;
            for (int i = 8; i < 32; i++)
                if (names[i] == null) { names[i] = layerName; return i; }
            return -1;
        }

        internal static void Reset() { Array.Clear(names, 0, names.Length); }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        static readonly Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        class Contact { public Collider2D a, b; public bool trigger; }

        internal static void Reset()
        {
            gravity = new Vector2(0f, -9.81f);
            contacts.Clear();
            LayerMask.Reset();
        }

        static List<Collider2D> ActiveColliders()
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (GameObject go in World.objects.ToArray())
            {
                if (go.destroyed || !go.InScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Collider2D col = c as Collider2D;
                    // Colliders under a Rigidbody2D whose simulated is false are still gathered
                    // here, so they still make contacts and are still hit by casts; Unity takes
                    // them out of the simulation and out of queries.
                    if (col != null && !col.destroyed && col.enabledValue) found.Add(col);
                }
            }
            return found;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in World.objects.ToArray())
            {
                if (go.destroyed || !go.InScene || !go.activeInHierarchy) continue;
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null && body.simulated) body.Step(dt);
            }

            List<Collider2D> colliders = ActiveColliders();
            HashSet<long> touching = new HashSet<long>();
            List<Contact> entered = new List<Contact>(), stayed = new List<Contact>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !IsDynamic(ra) && !IsDynamic(rb)) continue;
                    if (!a.Overlaps(b)) continue;
                    long key = ((long)a.id << 32) | (uint)b.id;
                    touching.Add(key);
                    Contact existing;
                    if (contacts.TryGetValue(key, out existing)) stayed.Add(existing);
                    else
                    {
                        Contact contact = new Contact { a = a, b = b, trigger = trigger };
                        contacts[key] = contact;
                        entered.Add(contact);
                    }
                }
            List<Contact> exited = new List<Contact>();
            foreach (KeyValuePair<long, Contact> pair in new List<KeyValuePair<long, Contact>>(contacts))
                if (!touching.Contains(pair.Key)) { exited.Add(pair.Value); contacts.Remove(pair.Key); }

            foreach (Contact c in entered) Notify(c, "Enter");
            foreach (Contact c in stayed) Notify(c, "Stay");
            foreach (Contact c in exited) Notify(c, "Exit");
        }

        static bool IsDynamic(Rigidbody2D body) { return body != null && body.bodyType == RigidbodyType2D.Dynamic; }

        static void Notify(Contact c, string phase)
        {
            if (c.trigger)
            {
                Deliver(c.a, "OnTrigger" + phase + "2D", c.b);
                Deliver(c.b, "OnTrigger" + phase + "2D", c.a);
            }
            else
            {
                Deliver(c.a, "OnCollision" + phase + "2D", MakeCollision(c.a, c.b, phase != "Exit"));
                Deliver(c.b, "OnCollision" + phase + "2D", MakeCollision(c.b, c.a, phase != "Exit"));
            }
        }

        // As in Unity, a collision that ends has no contact points.
        static Collision2D MakeCollision(Collider2D self, Collider2D other, bool touching)
        {
            Vector2 point = other.destroyed || self.destroyed ? Vector2.zero : self.ClosestPoint(other.Center);
            Vector2 normal = self.destroyed || other.destroyed ? Vector2.zero : (self.Center - other.Center).normalized;
            return new Collision2D { collider = other, otherCollider = self, contacts = touching ? new[] { new ContactPoint2D { point = point, normal = normal } } : new ContactPoint2D[0] };
        }

        // On the collider's object and, where it differs, on its Rigidbody2D's object.
        static void Deliver(Collider2D self, string message, object argument)
        {
            if (self.destroyed) return;
            GameObject go = self.gameObject;
            SendTo(go, message, argument);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != go) SendTo(body.gameObject, message, argument);
        }

        static void SendTo(GameObject go, string message, object argument)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // Only enabled scripts receive messages here; Unity also sends collision and
                // trigger messages to disabled MonoBehaviours.
                if (mb != null && mb.enabledValue) World.Send(mb, message, new[] { argument });
            }
        }

        internal static void SendMouseDown()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            Vector3 screen = Input.mousePosition;
            screen.z = -cam.transform.position.z;
            Vector2 point = cam.ScreenToWorldPoint(screen);
            // The first collider in object order that contains the point gets OnMouseDown here, on
            // any layer; Unity picks the collider hit by a ray from the camera.
            foreach (Collider2D c in ActiveColliders())
                if (c.ContainsPoint(point)) { SendTo(c.gameObject, "OnMouseDown", null); return; }
        }

        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector2 normal;
                float t = c.Cast(origin, direction, radius, out normal);
                if (t < 0f || t > distance) continue;
                Vector2 center = origin + direction * t;
                hits.Add(new RaycastHit2D { collider = c, distance = t, normal = normal, point = radius > 0f ? c.ClosestPoint(center) : center });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, 0f, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, distance, layerMask).ToArray();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, 0f, end - start, (end - start).magnitude, layerMask).ToArray();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, distance, layerMask).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (RaycastHit2D hit in Cast(point, radius, Vector2.right, 0f, layerMask)) found.Add(hit.collider);
            return found.ToArray();
        }
    }
}
