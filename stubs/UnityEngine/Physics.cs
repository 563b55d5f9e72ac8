// Stand-in for the Unity engine: colliders with bounds from the transform, rigidbodies moved plainly,
// ray casts, point queries, trigger and collision messages from overlapping bounds, and the pointer
// messages (OnMouse…, OnPress/OnClick) sent to the collider under the pointer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return Box(Vector3.zero, Vector3.one); } }
        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
        /// <summary>
        /// Hits are found against the axis-aligned bounds, not the collider's shape, and normal is
        /// left at zero. Unity tests the real shape and fills in the surface normal.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            // A hit distance behind the origin is raised to 0, so the hit is placed at the origin.
            // Unity's raycasts do not detect a collider they start inside.
            d = Mathf.Max(0, d);
            hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }
        public Vector3 ClosestPoint(Vector3 p) { return bounds.ClosestPoint(p); }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return Box(center, size); } }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { return Box(center, Vector3.one * radius * 2); } }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public override Bounds bounds { get { return Box(center, new Vector3(radius * 2, height, radius * 2)); } }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public override Bounds bounds { get { return sharedMesh != null && sharedMesh.vertexCount > 0 ? Box(sharedMesh.bounds.center, sharedMesh.bounds.size) : Box(Vector3.zero, Vector3.one); } }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        public virtual Bounds bounds { get { return Box(Vector2.one); } }
        internal Bounds Box(Vector2 size)
        {
            Vector3 c = offset; Vector3 e = (Vector3)size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 4; i++)
                b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, 0)));
            return b;
        }
        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds { get { return Box(size); } }
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), new Vector3(WorldRadius * 2, WorldRadius * 2, 0)); } }
        public override bool OverlapPoint(Vector2 point) { return Vector2.Distance(point, transform.TransformPoint(offset)) <= WorldRadius; }
    }
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        /// <summary>
        /// Only one path is kept: pathCount is always 1, and GetPath and SetPath ignore their
        /// index. Unity stores one point list per path.
        /// </summary>
        public int pathCount { get { return 1; } }
        public Vector2[] GetPath(int i) { return points; }
        public void SetPath(int i, Vector2[] path) { points = path; }
        Vector2[] World() { return points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray(); }
        public override Bounds bounds
        {
            get
            {
                Vector2[] w = World();
                var b = new Bounds(w[0], Vector3.zero);
                foreach (Vector2 p in w) b.Encapsulate(p);
                return b;
            }
        }
        public override bool OverlapPoint(Vector2 point)
        {
            Vector2[] w = World();
            bool inside = false;
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
                if ((w[i].y > point.y) != (w[j].y > point.y) && point.x < (w[j].x - w[i].x) * (point.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
                    inside = !inside;
            return inside;
        }
    }
    /// <summary>
    /// The edge points play no part in bounds here, which use the default unit box around offset.
    /// Unity builds an edge collider's bounds from its points.
    /// </summary>
    public class EdgeCollider2D : Collider2D { public Vector2[] points { get; set; } = new Vector2[0]; }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        /// <summary>
        /// drag is stored, but Physics.Simulate never applies it. Unity slows the body by it.
        /// </summary>
        public float drag { get; set; }
        /// <summary>
        /// The force changes velocity at once. Unity gathers forces and applies them at the next
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1f);
        }
        /// <summary>
        /// The transform moves at once here. Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        /// <summary>
        /// Static is stored as kinematic and reads back as Kinematic. Unity keeps Static as a body
        /// type of its own.
        /// </summary>
        public RigidbodyType2D bodyType { get { return isKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } set { isKinematic = value != RigidbodyType2D.Dynamic; } }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
        }
        public void MovePosition(Vector2 p) { transform.position = new Vector3(p.x, p.y, transform.position.z); }
    }

    public class Joint : Component { public Rigidbody connectedBody { get; set; } }
    public class HingeJoint : Joint
    {
        /// <summary>
        /// angle and velocity read the local Z rotation and the rigidbody's Z angular velocity.
        /// They ignore the joint axis and the connected body, which Unity measures against.
        /// </summary>
        public float angle { get { return transform.localEulerAngles.z > 180 ? transform.localEulerAngles.z - 360 : transform.localEulerAngles.z; } }
        public float velocity { get { Rigidbody r = GetComponent<Rigidbody>(); return r != null ? r.angularVelocity.z * Mathf.Rad2Deg : 0f; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Vector3 relativeVelocity { get; internal set; }
    }
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        static readonly HashSet<(Object, Object)> touching = new HashSet<(Object, Object)>();

        internal static void Reset() { touching.Clear(); Physics2D.gravity = new Vector2(0, -9.81f); gravity = new Vector3(0, -9.81f, 0); }

        internal static IEnumerable<Collider> Colliders3D()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled);
        }
        internal static IEnumerable<Collider2D> Colliders2D()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders3D())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                if (c.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
            }
            // Hits come back sorted by distance. Unity's RaycastAll gives them in no set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray, maxDistance, layerMask).Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // Rigidbodies that are not kinematic move by their velocity under gravity.
        internal static void Simulate(float dt)
        {
            // Bodies pass through each other here, because nothing resolves contacts. Unity's
            // simulation keeps colliding rigidbodies apart.
            foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>())
            {
                if (r.isKinematic) continue;
                if (r.useGravity) r.velocity += gravity * dt;
                r.transform.position += r.velocity * dt;
                if (r.angularVelocity != Vector3.zero) r.transform.rotation = Quaternion.Euler(r.angularVelocity * Mathf.Rad2Deg * dt) * r.transform.rotation;
            }
            foreach (Rigidbody2D r in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (r.isKinematic || !r.simulated) continue;
                r.velocity += Physics2D.gravity * r.gravityScale * dt;
                r.transform.position += (Vector3)(r.velocity * dt);
                if (r.angularVelocity != 0) r.transform.Rotate(0, 0, r.angularVelocity * dt);
            }
        }

        // Enter/Stay/Exit for overlapping pairs where one side has a rigidbody, as Unity requires.
        internal static void SendTriggerMessages()
        {
            var now = new HashSet<(Object, Object)>();
            var c3 = Colliders3D().ToList();
            for (int i = 0; i < c3.Count; i++)
                for (int j = i + 1; j < c3.Count; j++)
                {
                    Collider a = c3[i], b = c3[j];
                    // Any rigidbody counts, kinematic ones too, so two kinematic bodies get
                    // OnCollision messages. Unity sends collision messages only when one body is
                    // not kinematic.
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (a.bounds.Intersects(b.bounds)) Pair(a, b, a.isTrigger || b.isTrigger, "", now);
                }
            var c2 = Colliders2D().ToList();
            for (int i = 0; i < c2.Count; i++)
                for (int j = i + 1; j < c2.Count; j++)
                {
                    Collider2D a = c2[i], b = c2[j];
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (Overlap2D(a.bounds, b.bounds)) Pair(a, b, a.isTrigger || b.isTrigger, "2D", now);
                }
            foreach (var gone in touching.Where(p => !now.Contains(p)).ToList())
            {
                bool trigger = IsTrigger(gone.Item1) || IsTrigger(gone.Item2);
                string suffix = gone.Item1 is Collider2D ? "2D" : "";
                Notify((Component)gone.Item1, (Component)gone.Item2, trigger, "Exit", suffix);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool IsTrigger(Object c) { return c is Collider c3 ? c3.isTrigger : ((Collider2D)c).isTrigger; }
        static bool Overlap2D(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        static void Pair(Component a, Component b, bool trigger, string suffix, HashSet<(Object, Object)> now)
        {
            var key = (a.GetInstanceID() < b.GetInstanceID() ? ((Object)a, (Object)b) : (b, a));
            now.Add(key);
            Notify(key.Item1 as Component, key.Item2 as Component, trigger, touching.Contains(key) ? "Stay" : "Enter", suffix);
        }

        static void Notify(Component a, Component b, bool trigger, string phase, string suffix)
        {
            if (a.destroyed || b.destroyed) return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + suffix;
            Deliver(a, b, trigger, message, suffix);
            Deliver(b, a, trigger, message, suffix);
        }

        static void Deliver(Component self, Component other, bool trigger, string message, string suffix)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? other : (suffix == "2D" ? (object)new Collision2D { collider = (Collider2D)other } : new Collision { collider = (Collider)other });
            foreach (Component c in self.gameObject.components.ToList())
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Messages.Invoke(mb, message, arg, 1);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Physics.Colliders2D().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z).ToArray();
        }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) { return OverlapPointAll(point, layerMask).FirstOrDefault(); }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Physics.Colliders2D())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.OverlapPoint(origin)) { hits.Add(new RaycastHit2D { collider = c, point = origin, distance = 0 }); continue; }
                if (direction == Vector2.zero) continue;
                Bounds b = c.bounds;
                b.Expand(new Vector3(0, 0, 2));
                var ray = new Ray(new Vector3(origin.x, origin.y, b.center.z), new Vector3(direction.x, direction.y, 0));
                // normal and fraction are left at zero in these hits. Unity fills in the surface
                // normal and the fraction of the distance.
                if (b.IntersectRay(ray, out float d) && d <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = ray.GetPoint(d), distance = d });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }
        /// <summary>
        /// Only the x and y of the ray's origin are tested, as a point, so the ray's direction is
        /// ignored. Unity casts the ray along its direction through the 2D colliders.
        /// </summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, Vector2.zero, distance, layerMask);
        }
    }

    // The pointer (mouse, or the first touch) sends OnMouseDown/Drag/Up/UpAsButton to the collider under it,
    // and NGUI-style OnPress(bool)/OnClick to the same object.
    static class Pointer
    {
        static GameObject pressed;

        // NGUI's camera raycasts 3D colliders (its default event type), so only those get OnPress/OnClick.
        static bool pressedUI;

        internal static GameObject Under(Vector3 screen) { return Under(screen, out _); }
        static GameObject Under(Vector3 screen, out bool ui)
        {
            ui = true;
            foreach (Camera cam in Camera.allCameras.Reverse())
            {
                RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(screen), Mathf.Infinity, cam.cullingMask);
                if (hits.Length > 0) return hits[0].collider.gameObject;
                Collider2D c2 = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(screen), cam.cullingMask);
                if (c2 != null) { ui = false; return c2.gameObject; }
            }
            return null;
        }

        internal static void Dispatch()
        {
            if (Input.GetMouseButtonDown(0))
            {
                pressed = Under(Input.mousePosition, out pressedUI);
                if (pressed != null)
                {
                    Messages.Send(pressed, "OnMouseDown", null);
                    if (pressed != null && pressedUI) Messages.Send(pressed, "OnPress", true);
                }
            }
            else if (Input.GetMouseButton(0) && pressed)
            {
                Messages.Send(pressed, "OnMouseDrag", null);
            }
            if (Input.GetMouseButtonUp(0) && pressed)
            {
                GameObject target = pressed;
                pressed = null;
                Messages.Send(target, "OnMouseUp", null);
                if (pressedUI) Messages.Send(target, "OnPress", false);
                if (target && Under(Input.mousePosition) == target)
                {
                    // One click per object: Unity's mouse message where the object takes it, else NGUI's OnClick.
                    if (!Messages.Send(target, "OnMouseUpAsButton", null) && pressedUI) Messages.Send(target, "OnClick", null);
                }
            }
        }
    }
}
