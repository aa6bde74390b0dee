// Stand-in for UnityEngine's small services and assets (Debug, Application, Time, Input, attributes, audio, sprites, camera, canvas) (Unity engine; not rebuilt, plain working replacement).
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Engine services here return fixed values or only record state. Logs go to the console, time
    /// is EngineLoop's simulated frame clock, input is whatever the host last set, and the audio,
    /// camera and canvas classes hold properties without playing, rendering or projecting anything.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// Always false, whereas Unity reports true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        static void Write(string prefix, object message) => Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("[Warning] ", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("[Error] ", string.Format(format, args));

        public static void LogException(Exception exception)
        {
            string at = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Write("[Exception] ", exception.GetType().FullName + ": " + exception.Message + (at != null ? " (" + at + ")" : ""));
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Japanese = 22 }

    public static class Application
    {
        public static string bundleIdentifier => "com.example.oneline";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        // Requests are always attempted; without WEB_BASE_URL they fail and the game takes its offline paths.
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    public static class Time
    {
        internal static bool inFixed;

        public static float time => (float)EngineLoop.now;
        /// <summary>
        /// This is the simulated frame clock, equal to time and frozen between frames, not
        /// wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)EngineLoop.now;
        public static float deltaTime => inFixed ? fixedDeltaTime : (EngineLoop.FrameCount > 0 ? EngineLoop.FrameTime : 0f);
        public static float fixedDeltaTime => 0.02f;
    }

    public static partial class Input
    {
        static bool pressed;

        public static Vector3 mousePosition { get; private set; }

        // Stand-in only: the host sets the pointer (position in screen units, button 0 pressed or not).
        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            Input.pressed = pressed;
        }

        public static bool GetMouseButton(int button) => button == 0 && pressed;

        internal static void Clear()
        {
            pressed = false;
            mousePosition = Vector3.zero;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable reaches the new instance, unlike Unity.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    // Stand-in only: placeholder assets are made with their public constructors (the host sets name).
    public sealed class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true after a non-looping clip would have ended, until Stop is called;
        /// PlayOneShot plays nothing and leaves isPlaying as it was.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    /// <summary>
    /// Main may return a disabled Camera component if its object is active and tagged MainCamera,
    /// whereas Unity returns only an enabled one.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        // The active camera tagged MainCamera.
        public static Camera main =>
            EngineLoop.objects.Where(go => !go.destroyed && go.activeInHierarchy && go.tag == "MainCamera")
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        float alpha = 1f;

        public float GetAlpha() => alpha;
        public void SetAlpha(float alpha) => this.alpha = alpha;
    }

    // No scaling or rotation: a rect's world position is the sum of local positions; screen, canvas and world units are one.
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p = screenPoint - (Vector2)rect.position;
            Rect r = rect.rect;
            return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
        }
    }
}
