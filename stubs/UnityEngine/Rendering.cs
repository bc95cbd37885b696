// Stand-in for the engine's renderers, materials, shaders and meshes (nothing is drawn; the state is kept).
namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader, even for a name that does not exist, where Unity returns
        /// null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        /// <summary>
        /// The shader is ignored; Unity's Material keeps it as its shader.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
        }

        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material shared;
        bool instanced;

        public Material sharedMaterial
        {
            get => shared;
            set { shared = value; instanced = false; }
        }

        // The renderer's own copy of its shared material, made on first use.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared == null ? new Material((Shader)null) { name = "Default-Material (Instance)" }
                                            : new Material(shared) { name = shared.name + " (Instance)" };
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }

        internal override void ResetForClone(GameObject owner)
        {
            base.ResetForClone(owner);
            instanced = false;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
