// Stand-in for the Unity engine (values, device, logging, assets, loading): only what the
// project's scripts, the other stand-ins, the example host and the tests call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity types that the scripts and tests use: plain value types, device settings
    /// the host assigns, console logging that also raises logMessageReceived, assets looked up in a
    /// registry the host fills, and scene loads that run a builder the host registered.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        static byte B(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            byte L(byte x, byte y) => (byte)Math.Round(x + (y - x) * t);
            return new Color32(L(a.r, b.r), L(a.g, b.g), L(a.b, b.b), L(a.a, b.a));
        }
    }

    public enum RuntimePlatform { WindowsEditor, LinuxEditor, Android, IPhonePlayer }
    public enum SystemLanguage { English, Chinese, ChineseSimplified, ChineseTraditional }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>The device: the host sets these fields.</summary>
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxEditor;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string streamingAssetsPath = "", persistentDataPath = "";
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
        internal static void ClearListeners() => logMessageReceived = null;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public static class Time
    {
        public static float time, deltaTime;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", "", LogType.Error);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);

        static void Write(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition + (stackTrace == "" ? "" : "\n" + stackTrace));
            Application.Raise(condition, stackTrace, type);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Resources
    {
        /// <summary>
        /// Runs a garbage collection at once and returns nothing, unlike Unity, which returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() => GC.Collect();
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class RenderTexture : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color32[] colors32 = new Color32[0];
    }

    public class Animator : Behaviour { }
    public class CanvasGroup : Behaviour { public float alpha = 1f; }
    public class Canvas : Behaviour { public Camera worldCamera; }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first active object that has a Camera and checks no tag, unlike Unity, which
        /// returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => PlayerLoop.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Keeps what is playing; there is no audio device.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Plays nothing and leaves isPlaying as it was, while Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    /// <summary>Holds the assets that the host registered under the bundle's file name.</summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, Dictionary<string, Object>> registry = new Dictionary<string, Dictionary<string, Object>>();
        Dictionary<string, Object> assets;

        /// <summary>Stand-in only: the host puts an asset into the bundle file of that name.</summary>
        public static void Register(string fileName, string assetName, Object asset)
        {
            if (!registry.ContainsKey(fileName)) registry[fileName] = new Dictionary<string, Object>();
            registry[fileName][assetName] = asset;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            // Only the file's existence and name count: the assets come from what Register put
            // under that name, not from the file's bytes as in Unity.
            if (!File.Exists(path)) return null;
            var file = Path.GetFileName(path);
            return new AssetBundle { name = file, assets = registry.GetValueOrDefault(file) ?? new Dictionary<string, Object>() };
        }

        public T LoadAsset<T>(string name) where T : Object => assets.GetValueOrDefault(name) as T;
        /// <summary>
        /// Ignores unloadAllLoadedObjects and keeps the asset table, so LoadAsset still answers
        /// afterwards; Unity drops the bundle's data and, given true, also destroys the objects
        /// loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    /// <summary>Reads file:// URLs and paths from disk and http(s) URLs through HttpClient.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task<byte[]> task;

        public WWW(string url)
        {
            task = url.StartsWith("http") ? http.GetByteArrayAsync(url)
                : Task.Run(() => File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url));
        }

        public override bool keepWaiting => !task.IsCompleted;
        public string error => task.IsFaulted ? task.Exception.InnerException.Message : null;
        public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "";
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Stand-in only: the host's builder of a scene's objects.</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>
        /// Clears and rebuilds at once, unlike Unity, where the load finishes on the next frame; a
        /// name with no registered builder throws KeyNotFoundException here, where Unity logs an
        /// error.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var g in PlayerLoop.objects.Where(g => g.transform.parent == null && !g.keep).ToList()) PlayerLoop.DestroyNow(g);
            active = sceneName;
            builders[sceneName]();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour { public Vector2 referenceResolution; }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        // No renderer: sizes and meshes are never rebuilt.
        public virtual void SetNativeSize() { }
        public void SetVerticesDirty() { }
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public bool resizeTextForBestFit;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> vertices;
        public VertexHelper(Mesh m) { vertices = m.vertices.Select((p, i) => new UIVertex { position = p, color = i < m.colors32.Length ? m.colors32[i] : Color.white }).ToList(); }
        public int currentVertCount => vertices.Count;
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = vertices[i];
        public void SetUIVertex(UIVertex vertex, int i) => vertices[i] = vertex;
        public void FillMesh(Mesh m) { m.vertices = vertices.Select(v => v.position).ToArray(); m.colors32 = vertices.Select(v => v.color).ToArray(); }
        public void Dispose() { }
    }

    public abstract class BaseMeshEffect : MonoBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
        public virtual void ModifyMesh(Mesh mesh)
        {
            using (var vh = new VertexHelper(mesh)) { ModifyMesh(vh); vh.FillMesh(mesh); }
        }
    }
}
