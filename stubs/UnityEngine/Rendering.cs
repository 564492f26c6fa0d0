// Stand-in for the Unity engine: rendering without drawing. Renderers, meshes, materials and text hold their data;
// renderer.bounds is computed from the mesh (or the text) and the transform, because the game's hit tests use it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mMaterial;
        bool mEnabled = true;
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public Material material
        {
            // This gives back the same material as sharedMaterial, while Unity's material getter
            // makes a per-renderer copy of the shared one.
            get { if (mMaterial == null) mMaterial = new Material(Shader.Find("Diffuse")); return mMaterial; }
            set { mMaterial = value; }
        }
        public Material sharedMaterial { get { return mMaterial; } set { mMaterial = value; } }

        // Text: a box whose top-left corner is the object's position, 0.5 x scale wide per character, 1 x scale high per line.
        // Mesh: the box around its vertices in world space. Otherwise an empty box at the position.
        public Bounds bounds
        {
            get
            {
                Vector3 pos = transform.position;
                TextMesh text = GetComponent<TextMesh>();
                // Unity measures text with the font's glyphs, the anchor and characterSize, none
                // of which this box uses.
                if (text != null)
                {
                    string[] lines = string.IsNullOrEmpty(text.text) ? new string[0] : text.text.Split('\n');
                    int longest = 0;
                    foreach (string l in lines) longest = Math.Max(longest, l.Length);
                    Vector3 s = transform.lossyScale;
                    return Bounds.FromPoints(new Vector3[] { pos, new Vector3(pos.x + longest * 0.5f * s.x, pos.y - lines.Length * s.y, pos.z) });
                }
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.mesh != null && filter.mesh.vertices != null && filter.mesh.vertices.Length > 0)
                    return Bounds.FromPoints(Array.ConvertAll(filter.mesh.vertices, v => transform.TransformPoint(v)));
                return new Bounds(pos, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        internal Vector3[] mPoints = new Vector3[2];
        internal float mStartWidth = 1, mEndWidth = 1;
        public void SetVertexCount(int count) { Array.Resize(ref mPoints, count); }
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < mPoints.Length) mPoints[index] = position; }
        public void SetWidth(float start, float end) { mStartWidth = start; mEndWidth = end; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public int subMeshCount { get; set; }
        public void Clear() { vertices = null; uv = null; triangles = null; }
    }

    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class Font : Object { }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; }
        public Font font { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a new shader with the given name, while Unity returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
    }

    public class Material : Object
    {
        Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        public Material(Shader shader) { this.shader = shader; color = Color.white; mainTextureScale = new Vector2(1, 1); if (shader != null) name = shader.name; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; name = source.name;
            mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
            mTextures = new Dictionary<string, Texture>(source.mTextures);
        }
        public Shader shader { get; set; }
        public Color color { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Texture GetTexture(string property) { Texture t; mTextures.TryGetValue(property, out t); return t; }
        public void SetTexture(string property, Texture texture) { mTextures[property] = texture; }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture { }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        Material mMaterial;
        public string text { get; set; }
        public Material material
        {
            get { if (mMaterial == null) mMaterial = new Material(Shader.Find("GUI/Text Shader")); return mMaterial; }
            set { mMaterial = value; }
        }
    }

    // Only called from OnDrawGizmos, which the stand-in never calls.
    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// This has an empty body, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
