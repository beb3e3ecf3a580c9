// Stand-in for Unity's Renderer, Material, Shader, Texture and Texture2D: they keep their settings and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] sharedMaterials { get { return sharedMaterial != null ? new[] { sharedMaterial } : new Material[0]; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture; renderQueue = source.renderQueue; name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;
        public void SetColor(string propertyName, Color value) { color = value; }
        public Color GetColor(string propertyName) { return color; }
        public void SetTexture(string propertyName, Texture texture) { mainTexture = texture; }
        public void SetFloat(string propertyName, float value) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void Apply() { }
    }
}
