// Stand-in for the Unity engine: renderers, text meshes, materials, sprites, meshes, textures and lights, kept as state (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }

        // As in Unity, reading material gives this renderer its own copy of the shared material (once).
        public Material material
        {
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this)
                {
                    Material m = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    m.name += " (Instance)";
                    m.owner = this;
                    sharedMaterial = m;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        // World box around the local box of a TextMesh, else the sprite, else the MeshFilter's mesh, else a unit cube.
        public Bounds bounds
        {
            get
            {
                TextMesh tm = GetComponent<TextMesh>();
                MeshFilter mf = GetComponent<MeshFilter>();
                Bounds l;
                if (tm != null) l = tm.localBounds();
                else if (this is SpriteRenderer sr) l = sr.sprite != null ? sr.sprite.bounds : new Bounds(Vector3.zero, new Vector3(1, 1, 0));
                else if (mf != null && mf.sharedMesh != null) l = mf.sharedMesh.bounds;
                else l = new Bounds(Vector3.zero, Vector3.one);
                Vector3 a = l.min, b = l.max;
                Bounds w = new Bounds(transform.TransformPoint(a), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    w.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? b.x : a.x, (i & 2) != 0 ? b.y : a.y, (i & 4) != 0 ? b.z : a.z)));
                return w;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    // A TextMesh is measured by its MeshRenderer's bounds (put a MeshRenderer beside it).
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float characterSize { get; set; } = 1;
        public int fontSize { get; set; }

        // Size rule: a line is characterSize * fontSize / 10 high (fontSize 0 counts as 13), a character half as wide;
        // width follows the longest line, height the line count; the box is centred on the object, read at once from the text.
        internal Bounds localBounds()
        {
            if (string.IsNullOrEmpty(text)) return new Bounds(Vector3.zero, Vector3.zero);
            string[] lines = text.Split('\n');
            float em = characterSize * (fontSize > 0 ? fontSize : 13) * 0.1f, n = 0;
            foreach (string s in lines) n = Math.Max(n, s.TrimEnd('\r').Length);
            return new Bounds(Vector3.zero, new Vector3(n * em * 0.5f, lines.Length * em, 0));
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        static readonly int colorId = Shader.PropertyToID("_Color");
        readonly Dictionary<int, Color> colors;
        internal Renderer owner;   // the renderer whose own copy this is

        public Material(Shader shader) { this.shader = shader; colors = new Dictionary<int, Color> { [colorId] = Color.white }; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            colors = new Dictionary<int, Color>(source.colors);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }

        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color c) ? c : default;
        public void SetColor(int nameID, Color value) { colors[nameID] = value; }
    }

    public class Sprite : Object
    {
        // Local box of the sprite's quad, set by the host; one unit square by default.
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        int[] tris = new int[0];
        internal MeshFilter owner;   // the filter whose own copy this is

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])tris.Clone(); set { tris = (int[])value.Clone(); RecalculateBounds(); } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Vertex normals: the sum of the area-weighted normals of the triangles that use the vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], f = Vector3.Cross(verts[tris[i + 1]] - a, verts[tris[i + 2]] - a);
                for (int k = i; k < i + 3; k++) n[tris[k]] = n[tris[k]] + f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        internal Mesh copy() => new Mesh { name = name + " Instance", verts = verts, norms = norms, tris = tris, bounds = bounds };
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh (once), or a new empty mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh.owner != this)
                {
                    Mesh m = sharedMesh == null ? new Mesh() : sharedMesh.copy();
                    m.owner = this;
                    sharedMesh = m;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; }

        // Nothing is drawn, so there is no frame to read from and nothing to upload.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply(bool updateMipmaps) { }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }
}
