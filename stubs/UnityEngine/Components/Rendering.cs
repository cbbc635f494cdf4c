// Stand-in for the Unity engine: textures, meshes, materials and renderers (data only; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        // Row 0 is the bottom row.
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// This body is empty, while Unity uploads the pixels to the GPU here.
        /// </summary>
        public void Apply() { }
    }

    // The arrays are kept as given to the setters (copied) and handed out by the getters as they are.
    public class Mesh : Object {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        int[] tris = new int[0];
        internal MeshFilter owner;

        /// <summary>
        /// A getter's array is the mesh's own, so writes to it change the mesh, while Unity hands
        /// out a new copy on each read.
        /// </summary>
        public Vector3[] vertices { get => verts; set => verts = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => norms; set => norms = (Vector3[])value.Clone(); }
        // Setting the triangles recalculates the bounds, as in Unity.
        public int[] triangles { get => tris; set { tris = (int[])value.Clone(); RecalculateBounds(); } }
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int vertexCount => verts.Length;
        public Bounds bounds { get; set; }

        public void RecalculateBounds() {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Per vertex: the normalised sum of the area-weighted normals of its faces.
        public void RecalculateNormals() {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3) {
                Vector3 a = verts[tris[i]], f = Vector3.Cross(verts[tris[i + 1]] - a, verts[tris[i + 2]] - a);
                n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        internal Mesh Copy() => new Mesh { name = name, verts = (Vector3[])verts.Clone(), norms = (Vector3[])norms.Clone(),
            tris = (int[])tris.Clone(), colors32 = (Color32[])colors32.Clone(), bounds = bounds };
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh { get; set; }
        // The first read gives this filter its own copy of the shared mesh, as in Unity.
        public Mesh mesh {
            get {
                // The copy keeps the shared mesh's name, while Unity's copy gets " Instance"
                // appended.
                if (sharedMesh != null && sharedMesh.owner != this) { sharedMesh = sharedMesh.Copy(); sharedMesh.owner = this; }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Shader : Object {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object {
        internal Renderer owner;
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// The shader is dropped here, while a Unity material keeps it.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        // The first read gives this renderer its own copy of the shared material, as in Unity.
        public Material material {
            get {
                // The copy keeps the source's name, while Unity appends " (Instance)".
                if (sharedMaterial != null && sharedMaterial.owner != this) sharedMaterial = new Material(sharedMaterial) { owner = this };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer {
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
        public float GetBlendShapeWeight(int index) => weights.TryGetValue(index, out float w) ? w : 0;
    }

    public class LineRenderer : Renderer {
        Vector3[] points = { Vector3.zero, Vector3.forward };
        public bool useWorldSpace { get; set; } = true;
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) => points[index];
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer { }
}
