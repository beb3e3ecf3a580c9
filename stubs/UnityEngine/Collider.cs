// Stand-in for Unity's Collider and BoxCollider: shapes placed by their transform, giving world bounds; no physics.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public Bounds bounds
        {
            get
            {
                // as in Unity: empty, at the origin, while the collider is disabled or its object inactive
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 s = transform.lossyScale;
                Vector3 world = Vector3.Scale(new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)), size);
                return new Bounds(transform.TransformPoint(center), world);
            }
        }
    }
}
