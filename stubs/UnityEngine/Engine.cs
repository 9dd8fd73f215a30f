// Stand-in for the Unity engine's player loop and services (scene loading, Awake/Start/Update,
// coroutines, Time, Input, Application, Debug, JsonUtility, Camera, renderers, attributes). Engine
// is the host's part: the start and the tests load scenes and run frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int frameCount;

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, builds the new scene with all its
        /// fields set, then wakes its behaviours.
        /// </summary>
        public static void LoadScene(Action build)
        {
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.kept).ToList())
            {
                Object.Destroy(go);
            }
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            Awaken();
        }

        /// <summary>
        /// Ends everything, kept objects included, as a new run of the player would start.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) Object.Destroy(go);
            coroutines.Clear();
            Input.Reset();
            Application.quitRequested = false;
        }

        public static void Frame()
        {
            frameCount++;
            Awaken();
            foreach (var b in Live().Where(b => !b.started).ToList())
            {
                if (!b || b.started) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Live().Where(b => b.started)) Call(b, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (!c.owner) coroutines.Remove(c);
                else if (!c.endOfFrame && c.frame < frameCount && (c.until == null || c.until())) Step(c);
            }
            foreach (var c in coroutines.Where(c => c.endOfFrame).ToList())
            {
                if (c.owner) Step(c);
            }
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList()
                .Where(b => b && b.awoken && b.enabled && b.gameObject.activeInHierarchy);
        }

        internal static void Added(MonoBehaviour b)
        {
            b.awoken = b.started = false;
            toAwake.Add(b);
            Awaken();
        }

        internal static void Awaken()
        {
            if (loading) return;
            foreach (var b in toAwake.ToList())
            {
                if (!b) toAwake.Remove(b);
                else if (b.gameObject.activeInHierarchy && toAwake.Remove(b))
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
        }

        /// <summary>
        /// Finds the message by name, private or protected, on the behaviour's class or its bases.
        /// </summary>
        static void Call(MonoBehaviour b, string message)
        {
            if (!methods.TryGetValue((b.GetType(), message), out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(b.GetType(), message)] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Step(Coroutine c)
        {
            c.until = null;
            c.endOfFrame = false;
            c.frame = frameCount;
            while (c.routines.Count > 0)
            {
                var routine = c.routines.Peek();
                try
                {
                    if (!routine.MoveNext())
                    {
                        c.routines.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                switch (routine.Current)
                {
                    case IEnumerator nested:
                        c.routines.Push(nested);
                        continue;
                    case WaitUntil wait:
                        if (wait.predicate()) continue;
                        c.until = wait.predicate;
                        return;
                    case WaitForEndOfFrame _:
                        c.endOfFrame = true;
                        return;
                    default:
                        return;
                }
            }
            coroutines.Remove(c);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal Func<bool> until;
        internal bool endOfFrame;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public static class Time
    {
        /// <summary>
        /// Each frame counts as exactly 1/60 s in this stub, whatever time it really took, unlike
        /// Unity, where deltaTime measures the last frame.
        /// </summary>
        public static float deltaTime = 1f / 60f;
    }

    /// <summary>
    /// Only these keys exist here, numbered from 0 in this order, unlike Unity's KeyCode, where
    /// Space is 32.
    /// </summary>
    public enum KeyCode
    {
        None,
        Space,
        Escape,
        C,
        I,
        Keypad1,
        Keypad2,
        Keypad3,
        Keypad4,
        Keypad5,
        Keypad6,
        Keypad7,
        Keypad8,
        Keypad9,
        KeypadMinus,
        KeypadPlus,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        JoystickButton0,
        JoystickButton6,
        JoystickButton7
    }

    /// <summary>
    /// Keys and axes are fed by the host: a key pressed with SetKey is down for the frame that
    /// follows and held until released.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// An axis never set gives 0 in this stub, unlike Unity, which throws an ArgumentException
        /// for an axis name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed) held.Remove(key);
            else if (held.Add(key)) down.Add(key);
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void EndFrame() => down.Clear();

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            axes.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit; the host's frame loop ends on it.
        /// </summary>
        public static bool quitRequested;

        public static string dataPath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Data")).FullName;

        /// <summary>
        /// Quit only sets the flag in this stub; in a Unity build it closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Here JsonUtility goes through Newtonsoft.Json, which also reads and writes public
        /// properties, unlike Unity's JsonUtility, which handles only serialisable fields.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public bool useWorldSpace = true;
        public bool loop;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPositions(Vector3[] newPositions) => Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Sprite : Object
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
