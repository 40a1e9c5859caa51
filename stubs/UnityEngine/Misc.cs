// Stand-in for the Unity engine: Time, Debug, Application, PlayerPrefs, Screen, Camera, Canvas,
// textures and sprites, audio (silent), Input, WWW, AsyncOperation and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => time;
        public static float unscaledTime => time;
    }

    public static class Debug
    {
        public static void Log(object m) { Console.WriteLine("[log] " + m); }
        public static void LogWarning(object m) { Console.WriteLine("[warning] " + m); }
        public static void LogError(object m) { Console.WriteLine("[error] " + m); }
        public static void Log(object m, Object context) { Log(m); }
        public static void LogWarning(object m, Object context) { LogWarning(m); }
        public static void LogError(object m, Object context) { LogError(m); }
        public static void LogFormat(string f, params object[] a) { Log(string.Format(f, a)); }
        public static void LogErrorFormat(string f, params object[] a) { LogError(string.Format(f, a)); }
        public static void LogException(Exception e) { LogError(e); }
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, IPhonePlayer, Android, WindowsPlayer }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; }
        public static bool isEditor => false;
        public static string version => "1.0.0";
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static void Quit() { Console.WriteLine("[app] quit"); }
        public static void OpenURL(string url) { Console.WriteLine("[app] open " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string PrefsFile => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(PrefsFile) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PrefsFile)) : new Dictionary<string, object>();
                return data;
            }
        }
        internal static void Forget() { data = null; }
        public static void SetInt(string k, int v) { Data[k] = (long)v; Save(); }
        public static int GetInt(string k, int d = 0) { return Data.TryGetValue(k, out object v) && v is long l ? (int)l : d; }
        public static void SetFloat(string k, float v) { Data[k] = (double)v; Save(); }
        public static float GetFloat(string k, float d = 0) { return Data.TryGetValue(k, out object v) && v is double f ? (float)f : d; }
        public static void SetString(string k, string v) { Data[k] = v; Save(); }
        public static string GetString(string k, string d = "") { return Data.TryGetValue(k, out object v) && v is string s ? s : d; }
        public static bool HasKey(string k) { return Data.ContainsKey(k); }
        public static void DeleteKey(string k) { Data.Remove(k); Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() { File.WriteAllText(PrefsFile, JsonConvert.SerializeObject(Data)); }
    }

    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    public enum TextureFormat { RGB24, RGBA32, ARGB32 }

    public class Texture : Object { public int width { get; protected set; } public int height { get; protected set; } }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void ReadPixels(Rect source, int x, int y) { }
        public void Apply() { }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw.WriteByte(B(c.r)); raw.WriteByte(B(c.g)); raw.WriteByte(B(c.b)); raw.WriteByte(B(c.a));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, width); BE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads the size from a PNG header; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            pixels = new Color[width * height];
            return true;
        }

        static byte B(float f) { return (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255), 0, 255); }
        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; BE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head); s.Write(data);
            uint crc = 0xffffffff;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; BE(c, 0, (int)~crc); s.Write(c);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot) { return new Sprite { texture = tex, rect = rect, name = tex?.name ?? "sprite" }; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public override string ToString() { return text; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.FindComponent<Camera>();
        public float orthographicSize { get; set; } = 5;
        public Color backgroundColor { get; set; }
        public int depth { get; set; }
        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, p.z); }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return new Vector2(worldPoint.x + Screen.width / 2f, worldPoint.y + Screen.height / 2f); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public Vector2 position; public Vector2 deltaPosition; public TouchPhase phase; public int fingerId; }

    public static class Input
    {
        public static int touchCount => 0;
        public static Touch GetTouch(int index) { return new Touch(); }
        public static bool GetMouseButtonDown(int b) { return false; }
        public static Vector3 mousePosition => Vector3.zero;
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen = () => true;
        public bool isDone => doneWhen();
        public float progress => isDone ? 1 : (allowSceneActivation ? 0.5f : 0.9f);
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    /// <summary>Downloads over HTTP (or reads a file:// path) off the main thread.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        public string url { get; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public string text => bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

        public WWW(string url)
        {
            this.url = url;
            StandIn.Loop.BeginWork();
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    else bytes = await client.GetByteArrayAsync(url);
                }
                catch (Exception e) { error = e.Message; }
                done = true;
                StandIn.Loop.EndWork();
            });
        }
        public void Dispose() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string method, params object[] args) { StandIn.AndroidPlugins.Call(className, method, args); }
        public T Call<T>(string method, params object[] args) { return Wrap<T>(StandIn.AndroidPlugins.Call(className, method, args)); }
        public void CallStatic(string method, params object[] args) { StandIn.AndroidPlugins.Call(className, method, args); }
        public T CallStatic<T>(string method, params object[] args) { return Wrap<T>(StandIn.AndroidPlugins.Call(className, method, args)); }
        T Wrap<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className);
            return r == null ? default(T) : (T)Convert.ChangeType(r, typeof(T));
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
