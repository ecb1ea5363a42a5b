// Stand-in for Unity's value types and small services: vectors, colours, Mathf, Debug, PlayerPrefs,
// Application paths, Resources (prefabs the host registers), Screen, and the renderer (draws nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public float sqrMagnitude => x * x + y * y;
        public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public override string ToString() { return $"({x:0.###}, {y:0.###})"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString() { return $"({x:0.###}, {y:0.###}, {z:0.###})"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color white => new Color(1, 1, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, mixed in with the command output Program prints, whereas
        /// Unity writes them to its own log.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Always returns the default and ignores anything saved, unlike Unity, which returns the
        /// stored value when the key exists.
        /// </summary>
        public static float GetFloat(string key, float defaultValue) { return defaultValue; }
    }

    public static class Application
    {
        /// <summary>
        /// Paths come from environment variables or the working directory, unlike Unity, which
        /// gives fixed per-platform folders.
        /// </summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.GetFullPath("persistent");
        public static string dataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Directory.GetCurrentDirectory();
    }

    public static class Resources
    {
        // Prefabs by path, registered by the host (stand-in only).
        public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return prefabs.GetValueOrDefault(path); }
    }

    public class Sprite : Object { }

    public class HideInInspector : Attribute { }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed 1080 by 1920, unlike Unity, which reports the actual screen or
        /// window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public class Camera : Object
    {
        public static Camera main { get; } = new Camera();
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
    }

    public enum RenderTextureFormat { ARGB32 }
    public enum TextureFormat { ARGB32 }

    public class RenderTexture : Object
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
    }

    // Nothing is drawn, so its pixels stay blank.
    public class Texture2D : Object
    {
        int width, height;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++)
                    z.Write(new byte[1 + width * 4]);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            chunk(png, "IHDR", bigEndian(width).Concat(bigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            chunk(png, "IDAT", pixels.ToArray());
            chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void chunk(Stream s, string type, byte[] data)
        {
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xffffffff;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            s.Write(bigEndian(data.Length));
            s.Write(typed);
            s.Write(bigEndian((int)~crc));
        }

        static byte[] bigEndian(int v)
        {
            return BitConverter.GetBytes(v).Reverse().ToArray();
        }
    }
}
