// Stand-in for Unity's Camera: keeps its settings and maps screen points to world points; renders nothing.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
        }

        public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        // Camera-space point for a screen point at distance z.
        Vector3 ScreenToLocal(Vector3 p)
        {
            Rect pr = pixelRect;
            float nx = pr.width > 0f ? (p.x - pr.x) / pr.width * 2f - 1f : 0f;
            float ny = pr.height > 0f ? (p.y - pr.y) / pr.height * 2f - 1f : 0f;
            float h = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * h * aspect, ny * h, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            return t.position + t.rotation * ScreenToLocal(position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            // Perspective rays start at the camera's own position here, while Unity starts them on
            // the near clip plane.
            return new Ray(transform.position, far - transform.position);
        }
    }
}
