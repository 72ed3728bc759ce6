/*
 * Stand-in for Unity's rendering types (a plain stand-in, not the real engine): materials, shaders,
 * textures, sprites, meshes, renderers, cameras, Graphics.Blit and Gizmos hold their state; nothing
 * is drawn and no pixel changes. Texture2D.EncodeToPNG gives a valid blank PNG of the texture's size.
 * Each frame, enabled cameras send OnRenderImage to their enabled scripts.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// Always true in this stub, whatever the shader; in Unity it reports whether the shader
        /// can run on the current graphics hardware.
        /// </summary>
        public bool isSupported => true;
    }

    public class Material : Object
    {
        public Shader shader;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        [NonSerialized] internal Renderer _owner;

        private Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var v in source._values) _values[v.Key] = v.Value;
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        private T Get<T>(string name) => _values.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public void SetTexture(string name, Texture value) => _values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetTextureOffset(string name, Vector2 value) => _values[name + "_Offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get<Vector2>(name + "_Offset");
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;

        internal Texture2D() { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A blank (all zero) PNG of the texture's size: RGB for RGB24, RGBA otherwise.</summary>
        public byte[] EncodeToPNG()
        {
            int l_channels = format == TextureFormat.RGB24 ? 3 : 4;
            var l_pixels = new MemoryStream();
            using (var l_zlib = new ZLibStream(l_pixels, CompressionLevel.Optimal))
            {
                // Each row: filter type 0, then the row's zero bytes.
                for (int y = 0; y < height; y++) l_zlib.Write(new byte[1 + width * l_channels]);
            }
            var l_header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(l_header, width);
            BinaryPrimitives.WriteInt32BigEndian(l_header.AsSpan(4), height);
            l_header[8] = 8;
            l_header[9] = (byte)(l_channels == 3 ? 2 : 6);
            var l_png = new MemoryStream();
            l_png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(l_png, "IHDR", l_header);
            WriteChunk(l_png, "IDAT", l_pixels.ToArray());
            WriteChunk(l_png, "IEND", new byte[0]);
            return l_png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] l_chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var l_number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(l_number, data.Length);
            stream.Write(l_number);
            stream.Write(l_chunk);
            uint l_crc = 0xFFFFFFFF;
            foreach (byte b in l_chunk)
            {
                l_crc ^= b;
                for (int k = 0; k < 8; k++) l_crc = (l_crc >> 1) ^ ((l_crc & 1) * 0xEDB88320);
            }
            BinaryPrimitives.WriteUInt32BigEndian(l_number, ~l_crc);
            stream.Write(l_number);
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        /// <summary>
        /// Each call builds a new texture here and ReleaseTemporary does nothing, unlike Unity,
        /// which keeps released temporaries in a pool and may hand one back on a later call.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer) { format = format };
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Vector2[] _uv = new Vector2[0];
        [NonSerialized] internal MeshFilter _owner;

        // As in Unity, the arrays are copied in and out.
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])_triangles.Clone(); set => _triangles = (int[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>Unity's rule: the first access makes the filter its own copy of sharedMesh, used from then on.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh._owner != this)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : Instantiate(sharedMesh);
                    sharedMesh._owner = this;
                }
                return sharedMesh;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>Unity's rule: the first access makes the renderer its own copy of sharedMaterial, used from then on.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial._owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)", _owner = this };
                }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Color = 2 }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;

        /// <summary>The first enabled camera on a live object tagged MainCamera.</summary>
        public static Camera main => Host.Objects.Where(go => go.CompareTag("MainCamera") && go.Live).SelectMany(go => go.GetComponents<Camera>()).FirstOrDefault(c => c._enabled);

        public void Render() { }

        /// <summary>Orthographic: the screen's centre is at the camera's position, Screen.height / (2 orthographicSize) pixels per unit.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The camera's rotation and its orthographic flag are ignored here, unlike Unity,
            // which maps the point through the camera's full view and projection.
            float l_pixels = Screen.height / (2f * orthographicSize);
            Vector3 l_offset = position - transform.position;
            return new Vector3(Screen.width / 2f + l_offset.x * l_pixels, Screen.height / 2f + l_offset.y * l_pixels, l_offset.z);
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static partial class Host
    {
        // Image effects: OnRenderImage on the enabled scripts of each enabled camera on a live object.
        static partial void Render()
        {
            foreach (GameObject go in Objects.Where(o => o._components.Any(c => c is Camera cam && cam._enabled) && o.Live).ToList())
            {
                // The same source and destination pair goes to every script on the camera's
                // object, unlike Unity, which chains several image effects so that one effect's
                // destination becomes the next one's source.
                object[] l_args = { new RenderTexture(Screen.width, Screen.height, 24), new RenderTexture(Screen.width, Screen.height, 24) };
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb._onEnabled) Send(mb, "OnRenderImage", l_args);
                }
            }
        }
    }
}
