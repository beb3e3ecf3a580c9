// Stand-in for Unity's Camera: keeps its settings and maps screen points to world points; renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
        }

        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.tag == "MainCamera") return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (GameObject root in Engine.RootObjects())
                    foreach (Camera c in root.GetComponentsInChildren<Camera>(false))
                        if (c.enabled) list.Add(c);
                return list.ToArray();
            }
        }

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

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float h = orthographic ? orthographicSize : local.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (h == 0f) h = 1f;
            Rect pr = pixelRect;
            float nx = local.x / (h * aspect), ny = local.y / h;
            return new Vector3(pr.x + (nx + 1f) * 0.5f * pr.width, pr.y + (ny + 1f) * 0.5f * pr.height, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }

        public void Render() { }
    }
}
