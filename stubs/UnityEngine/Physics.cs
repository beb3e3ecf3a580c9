// Stand-in for Unity's Ray, RaycastHit and Physics: rays are computed; a raycast hits the nearest active box collider, no other physics.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }

        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float best = distance;
            // Only enabled BoxColliders are tested here, with no layer mask; Unity tests every
            // collider type.
            foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)))
            {
                float d;
                if (box.enabled && Enters(ray, box.bounds, out d) && d <= best) { best = d; hitInfo.collider = box; }
            }
            return hitInfo.collider != null;
        }

        // Slab test: the distance at which the ray enters the box (0 when it starts inside).
        static bool Enters(Ray ray, Bounds b, out float enter)
        {
            float near = 0f, far = float.PositiveInfinity;
            Vector3 ro = ray.origin, rd = ray.direction, bmin = b.min, bmax = b.max;
            float[] o = { ro.x, ro.y, ro.z }, dir = { rd.x, rd.y, rd.z }, min = { bmin.x, bmin.y, bmin.z }, max = { bmax.x, bmax.y, bmax.z };
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(dir[i]) < 1e-6f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { enter = 0f; return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
            }
            // A ray that starts inside a box hits it at distance 0 here, whereas Unity's Raycast
            // skips colliders that contain the origin.
            enter = near;
            return near <= far;
        }
    }
}
