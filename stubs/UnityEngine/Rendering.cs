// Stand-in for UnityEngine rendering parts: art assets, renderers, camera, canvas and animators that only record values.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        /// <summary>
        /// The shader is ignored and the material starts with no properties, so GetFloat gives 0
        /// and GetColor gives white for any name that was never set; a Unity material takes its
        /// properties and their defaults from its shader.
        /// </summary>
        public Material(Shader shader) { }

        private Material() : this((Shader)null) { }

        public Texture mainTexture { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { return _floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetColor(string name, Color value) { _colors[name] = value; }
        public Color GetColor(string name) { return _colors.TryGetValue(name, out Color c) ? c : Color.white; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    /// <summary>Holds real pixels, bottom row first as Unity does.</summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mip chain arguments are ignored: every texture keeps one Color per pixel,
        /// and EncodeToPNG always writes 8-bit RGBA.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        private Texture2D() : this(4, 4) { }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(_pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, _pixels, (y + j) * width + x, blockWidth);
            }
        }

        /// <summary>
        /// Does nothing: SetPixels already writes the pixels that GetPixels and EncodeToPNG read,
        /// while Unity needs Apply to upload the changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }

        /// <summary>Nothing is rendered, so the screen reads as opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var black = Enumerable.Repeat(Color.black, (int)source.width).ToArray();
            for (int j = 0; j < (int)source.height; j++) SetPixels(destX, destY + j, black.Length, 1, black);
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int row = height - 1; row >= 0; row--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = _pixels[row * width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a });
                }
            }
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        private static void Chunk(Stream png, string type, byte[] body)
        {
            byte[] typed = type.Select(ch => (byte)ch).Concat(body).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(body.Length));
            png.Write(typed);
            png.Write(BigEndian((int)~crc));
        }
    }

    public class Sprite : Object { }

    public struct Bounds
    {
        public Vector3 size;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return _material ?? (_material = new Material(null) { name = name + " (Instance)" }); }
            set { _material = value; }
        }

        /// <summary>A unit box around the object, scaled as it is.</summary>
        public Bounds bounds => new Bounds { size = transform.lossyScale };
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer { }

    public class BoxCollider : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>A perspective camera (60 degree field of view) looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        public float aspect => (float)Screen.width / Screen.height;

        private const float TanHalf = 0.57735f;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = v.x / (v.z * TanHalf * aspect), y = v.y / (v.z * TanHalf);
            return new Vector3((x + 1f) * Screen.width / 2f, (y + 1f) * Screen.height / 2f, v.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = pos.x / Screen.width * 2f - 1f, y = pos.y / Screen.height * 2f - 1f;
            Vector3 dir = transform.rotation * new Vector3(x * TanHalf * aspect, y * TanHalf, 1f);
            return new Ray { origin = transform.position, direction = dir.normalized };
        }
    }

    public class Canvas : Behaviour { }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Plays nothing: records triggers and the state asked for.</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        /// <summary>Stand-in addition: the triggers set, in order.</summary>
        public List<string> Triggers { get; } = new List<string>();

        /// <summary>Stand-in addition: the state last passed to Play.</summary>
        public string State { get; private set; }

        public void SetTrigger(string name) { Triggers.Add(name); }

        public void Play(string stateName) { State = stateName; }

        public void StopPlayback() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only flips the flag: children are not played as Unity does by default, and isPlaying
        /// stays true until Stop, even where Unity would end a non-looping system after its
        /// duration.
        /// </summary>
        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}
