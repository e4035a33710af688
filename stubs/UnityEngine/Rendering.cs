// Stand-in for UnityEngine's renderers, materials, meshes, textures, text meshes, cameras and animation (Unity is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material material_;
        bool owned_;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; }

        // The assigned material, shared with whoever else uses it; null until one is assigned.
        public Material sharedMaterial
        {
            get => material_;
            set
            {
                material_ = value;
                owned_ = false;
            }
        }

        // This renderer's own material: the first read copies the shared material (or makes a
        // default one) and keeps the copy.
        public Material material
        {
            get
            {
                if (!owned_ || material_ == null)
                {
                    material_ = material_ != null ? new Material(material_) : new Material((Shader)null);
                    owned_ = true;
                }
                return material_;
            }
            set
            {
                material_ = value;
                owned_ = value != null;
            }
        }

        // World-space box around the geometry: the text of a TextMesh, else the vertices of the
        // MeshFilter's mesh, else a SpriteRenderer's sprite, else an empty box at the transform's
        // position.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (!LocalBox(out Vector3 min, out Vector3 max)) return new Bounds(t.position, new Vector3(0f, 0f, 0f));
                Vector3 wmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 wmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
                    wmin = new Vector3(System.Math.Min(wmin.x, p.x), System.Math.Min(wmin.y, p.y), System.Math.Min(wmin.z, p.z));
                    wmax = new Vector3(System.Math.Max(wmax.x, p.x), System.Math.Max(wmax.y, p.y), System.Math.Max(wmax.z, p.z));
                }
                return Bounds.FromMinMax(wmin, wmax);
            }
        }

        bool LocalBox(out Vector3 min, out Vector3 max)
        {
            TextMesh text = GetComponent<TextMesh>();
            if (text != null) return text.LocalBox(out min, out max);
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            min = max = new Vector3(0f, 0f, 0f);
            Sprite sprite = (this as SpriteRenderer)?.sprite;
            if (sprite != null) { min = sprite.min_; max = sprite.max_; return true; }
            if (mesh == null || mesh.vertices_.Length == 0) return false;
            min = max = mesh.vertices_[0];
            foreach (Vector3 v in mesh.vertices_)
            {
                min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
                max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
            }
            return true;
        }

        internal override void OnCloned() { owned_ = false; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh mesh_;

        // Made empty on first read if there is none; the same object as sharedMesh.
        public Mesh mesh
        {
            get
            {
                // Reading mesh hands back the same object that sharedMesh holds, so edits reach
                // every user of that mesh, unlike Unity, which duplicates an assigned shared mesh
                // on the first read.
                if (mesh_ == null) mesh_ = new Mesh();
                return mesh_;
            }
        }

        public Mesh sharedMesh
        {
            get => mesh_;
            set => mesh_ = value;
        }
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] vertices_ = new Vector3[0];
        Vector2[] uv_ = new Vector2[0];
        int[] triangles_ = new int[0];
        Color32[] colors32_ = new Color32[0];

        /// <summary>
        /// The constructor is internal, so project code cannot write new Mesh() here, unlike Unity,
        /// where the constructor is public.
        /// </summary>
        internal Mesh()
        {
            name = "";
        }

        public Vector3[] vertices
        {
            get => (Vector3[])vertices_.Clone();
            set => vertices_ = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public int vertexCount => vertices_.Length;

        public Vector2[] uv
        {
            get => (Vector2[])uv_.Clone();
            set => uv_ = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])triangles_.Clone();
            set => triangles_ = value == null ? new int[0] : (int[])value.Clone();
        }

        public Color32[] colors32
        {
            get => (Color32[])colors32_.Clone();
            set => colors32_ = value == null ? new Color32[0] : (Color32[])value.Clone();
        }

        // The vertex colours as floats (byte / 255).
        public Color[] colors
        {
            get
            {
                var result = new Color[colors32_.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    Color32 c = colors32_[i];
                    result[i] = new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
                }
                return result;
            }
        }

        public void Clear()
        {
            vertices_ = new Vector3[0];
            uv_ = new Vector2[0];
            triangles_ = new int[0];
            colors32_ = new Color32[0];
        }

        // Renderer.bounds reads the vertices directly.
        public void RecalculateBounds() { }

        /// <summary>
        /// Does nothing, unlike Unity, which computes the mesh's normals from its triangles and
        /// vertices.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "Default-Material";
        }

        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders_ = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any non-null name gives a shader, made on the first request and cached, unlike
            // Unity, which returns null for a shader it cannot find.
            if (!shaders_.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders_[name] = shader;
            }
            return shader;
        }
    }

    public class Texture : Object
    {
        internal int width_;
        internal int height_;

        internal Texture() { }

        public int width => width_;
        public int height => height_;
        public FilterMode filterMode { get; set; }
    }

    // Pixels are kept row-major: (x, y) at index y * width + x.
    public sealed class Texture2D : Texture
    {
        Color32[] pixels_;

        /// <summary>
        /// The format and mipChain arguments are ignored, unlike Unity, which uses them for the
        /// pixel format and for whether mipmaps are made.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            width_ = width;
            height_ = height;
            pixels_ = new Color32[width * height];
            name = "";
        }

        // Writes outside the texture are ignored.
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width_ || y >= height_) return;
            pixels_[y * width_ + x] = color;
        }

        public Color32[] GetPixels32() => (Color32[])pixels_.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels_.Length) throw new ArgumentException("Array size must be width * height.", nameof(colors));
            pixels_ = (Color32[])colors.Clone();
        }

        // Nothing to upload.
        public void Apply() { }
    }

    public enum TextureFormat
    {
        ARGB32,
    }

    public enum FilterMode
    {
        Bilinear,
    }

    public sealed class Sprite : Object
    {
        internal Vector3 min_, max_;

        Sprite() { }

        // Only the local box is kept: the rect's size in units, placed around the pivot.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The texture is not kept, unlike Unity, where the sprite's texture property returns
            // it.
            Vector3 size = new Vector3((rect.xMax - rect.xMin) / pixelsPerUnit, (rect.yMax - rect.yMin) / pixelsPerUnit, 0f);
            Vector3 min = new Vector3(-pivot.x * size.x, -pivot.y * size.y, 0f);
            return new Sprite { min_ = min, max_ = min + size };
        }
    }

    public sealed class Font : Object
    {
        public Font() { }

        public Material material { get; set; }
    }

    // Size model: each character advances CharWidth * fontSize local units and each line is
    // LineHeight * fontSize tall (fontSize 0 counts as DefaultFontSize). The box is vertically
    // centred on the transform and placed horizontally by the anchor.
    public sealed class TextMesh : Component
    {
        const float CharWidth = 0.05f;
        const float LineHeight = 0.1f;
        const int DefaultFontSize = 13;

        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }

        internal bool LocalBox(out Vector3 min, out Vector3 max)
        {
            min = max = new Vector3(0f, 0f, 0f);
            if (string.IsNullOrEmpty(text)) return false;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = System.Math.Max(longest, line.Length);
            float size = fontSize > 0 ? fontSize : DefaultFontSize;
            float w = longest * CharWidth * size;
            float h = lines.Length * LineHeight * size;
            float left = anchor == TextAnchor.MiddleCenter ? -w / 2f : anchor == TextAnchor.MiddleRight ? -w : 0f;
            min = new Vector3(left, -h / 2f, 0f);
            max = new Vector3(left + w, h / 2f, 0f);
            return true;
        }
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }

    public enum TextAnchor
    {
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect pixelRect { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
    }

    public enum CameraClearFlags
    {
        SolidColor,
        Nothing,
    }

    public class GUILayer : Behaviour
    {
    }

    // No code creates one, so it never holds any states.
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states_ = new List<AnimationState>();

        public bool isPlaying => false;
        public WrapMode wrapMode { get; set; }

        public void Rewind() { }

        public IEnumerator GetEnumerator() => states_.GetEnumerator();
    }

    public class AnimationState
    {
        internal AnimationState() { }

        public float length { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
    }

    public enum WrapMode
    {
        Once,
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }
}
