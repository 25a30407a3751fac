// Stand-in for Unity's physics: queries find no hits (Raycast false, OverlapSphere empty); colliders and rigidbodies are
// plain holders of the values the scripts set (AddForce changes velocity directly, no simulation).
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public static partial class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q) { hit = new RaycastHit(); return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q) { hit = new RaycastHit(); return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new Collider[0];
        public static void IgnoreCollision(Collider a, Collider b) { }
        public static void IgnoreLayerCollision(int a, int b) { }
    }

    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public partial struct ContactPoint { public Vector3 point, normal; }

    public partial class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
        public Vector3 relativeVelocity;
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Rigidbody rigidbody => collider != null ? collider.GetComponent<Rigidbody>() : null;
    }

    public partial struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public Vector3 ClosestPoint(Vector3 p) => new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        // world-space box of the shape (scaled, rotation ignored)
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Unity's ClosestPoint finds the nearest point on the collider's real shape, such as a
        /// sphere or capsule surface, taking its rotation into account. This stub clamps to the box
        /// from bounds, so a point near a sphere's diagonal gets a box corner outside the sphere.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);
        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
        protected Bounds Box(Vector3 center, Vector3 size) { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(size.x * s.x, size.y * s.y, size.z * s.z)); }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Box(center, size);
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => Box(center, Vector3.one * radius * 2f);
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds { get { Vector3 s = Vector3.one * radius * 2f; if (direction == 0) s.x = height; else if (direction == 1) s.y = height; else s.z = height; return Box(center, s); } }
    }

    public partial class MeshCollider : Collider
    {
        /// <summary>
        /// MeshCollider keeps the base bounds, a zero-size box at the transform position, whatever
        /// sharedMesh is. In Unity its bounds enclose the mesh.
        /// </summary>
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        // the velocity change one physics step of this force gives
        Vector3 Change(Vector3 f, ForceMode mode) => mode == ForceMode.Force ? f * Time.fixedDeltaTime / mass : mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : mode == ForceMode.Impulse ? f / mass : f;
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) { velocity += Change(f, mode); }
        /// <summary>
        /// Unity turns a torque into angular velocity through the inertia tensor and caps the
        /// result at maxAngularVelocity. This stub divides by mass as for a force and applies no
        /// cap. Example: torque (0,10,0) in Force mode with mass 2 and fixedDeltaTime 0.02 adds
        /// 10*0.02/2 = 0.1 rad/s about the body's rotated y axis.
        /// </summary>
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { angularVelocity += transform.rotation * Change(t, mode); }
    }
}
