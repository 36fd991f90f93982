// Stand-in for the Unity engine: renderers, TextMesh, Sprite, textures (real PNG files), Animator; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        // pivot is normalized (0..1) in the rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The texture is not kept and only bounds are set; a Unity sprite also holds its
            // texture and rect.
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
            return new Sprite { bounds = new Bounds(center, size) };
        }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        // The screen is blank (black): nothing to copy.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // Reads the size of a PNG.
        public bool LoadImage(byte[] data)
        {
            // Only the PNG size is read, from the big-endian IHDR width and height at bytes 16 and
            // 20; JPG data, which Unity also loads, gives false here.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
            width = BE(data, 16);
            height = BE(data, 20);
            return true;
        }

        // A real PNG of the texture's size, all pixels zero (black).
        public byte[] EncodeToPNG()
        {
            bool alpha = format == TextureFormat.RGBA32 || format == TextureFormat.ARGB32;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * (alpha ? 4 : 3)];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            var ihdr = new byte[13];
            PutBE(ihdr, 0, width);
            PutBE(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = (byte)(alpha ? 6 : 2);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static int BE(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        static void PutBE(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutBE(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            PutBE(tail, 0, (int)~crc);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            s.Write(tail, 0, 4);
        }
    }

    // No clips: it records the state last played.
    public class Animator : Behaviour
    {
        string state;
        double playedAt;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // layer and normalizedTime are ignored; Unity uses them to pick the layer and the
            // start point in the state.
            state = stateName;
            playedAt = Time.now;
        }

        // The controller's exit-time transitions (state -> next state after exitTime seconds); it has no clips.
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        public float exitTime = 1f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string next;
            // The transition is taken only when queried: with exitTime 1, a query 1.5 s after
            // Play("walk") plays the state mapped from walk and restarts the clock.
            if (state != null && Time.now - playedAt >= exitTime && transitions.TryGetValue(state, out next)) Play(next);
            return new AnimatorStateInfo(state);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }

        // Matches the full name ("Base.walk") or the short one ("walk").
        public bool IsName(string name) => state != null && (state == name || Short(state) == Short(name));
        static string Short(string n) => n.Substring(n.LastIndexOf('.') + 1);
    }
}
