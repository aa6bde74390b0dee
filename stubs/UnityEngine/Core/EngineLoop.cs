// Stand-in for Unity's player loop, messages and coroutines (Unity engine; not rebuilt, plain working replacement). EngineLoop itself is the host's frame driver, not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each call to EngineLoop.Frame drives the frames and advances a fixed 1/60 second, whatever
    /// real time has passed, where Unity runs its own player loop against the real clock. Each
    /// frame runs pending Start calls, FixedUpdate on a 0.02-second step, Update, coroutine
    /// resumption, AfterCoroutines and queued destruction, and nothing runs between calls. Messages
    /// are found by reflection and cached per type and name. Objects, behaviours and coroutines
    /// live in static lists that Reset empties.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A coroutine that yields one waits until isDone.
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    // Stand-in only: the host's frame driver. Not Unity API.
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;
        const double FixedStep = 0.02;

        internal static readonly object NoReceiver = new object();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static double now;
        static long fixedSteps;

        public static int FrameCount { get; private set; }

        public static event Action AfterCoroutines;
        public static event Action OnReset;

        public static IEnumerable<GameObject> SceneRoots => objects.Where(go => !go.destroyed && go.transform.parentField == null).ToArray();

        // One frame: Start, FixedUpdate(s), Update, coroutines, AfterCoroutines, then the objects destroyed in it.
        public static void Frame()
        {
            FrameCount++;
            now = FrameCount / 60.0;
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.onState && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e && mb.gameObject.activeInHierarchy)
                    {
                        Start(mb, e);
                    }
                }
            }
            Time.inFixed = true;
            while ((fixedSteps + 1) * FixedStep <= now + 1e-9)
            {
                fixedSteps++;
                SendAll("FixedUpdate");
            }
            Time.inFixed = false;
            SendAll("Update");
            foreach (var c in routines.ToArray())
            {
                if (!c.done && c.lastFrame != FrameCount && Ready(c))
                {
                    Step(c);
                }
            }
            routines.RemoveAll(c => c.done);
            Raise(AfterCoroutines);
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list)
                {
                    DestroyNow(o);
                }
            }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 60.0 - 1e-6);
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        // Tests: destroys every object now, sets time to 0 and raises OnReset.
        public static void Reset()
        {
            foreach (var go in SceneRoots)
            {
                DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            destroyQueue.Clear();
            FrameCount = 0;
            now = 0;
            fixedSteps = 0;
            Input.Clear();
            Raise(OnReset);
        }

        /// <summary>
        /// OnApplicationPause reaches behaviours only when the host calls this; unlike Unity, no
        /// platform focus or pause event ever sends it.
        /// </summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.onState && !mb.destroyed)
                {
                    Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action h in handlers.GetInvocationList())
            {
                try
                {
                    h();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void SendAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.onState && mb.started && !mb.destroyed)
                {
                    Send(mb, message);
                }
            }
        }

        // Calls the named instance method (any visibility, most derived first); returns its result, or NoReceiver.
        internal static object Send(MonoBehaviour mb, string message, object arg = null)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return NoReceiver;
            }
            try
            {
                return method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Awake when first active in the hierarchy, OnEnable/OnDisable with activity, for a whole tree.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    UpdateBehaviour(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void UpdateBehaviour(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            if (mb.destroyed || go == null || go.destroyed)
            {
                return;
            }
            if (!mb.awoken && go.activeInHierarchy)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool on = mb.awoken && !mb.destroyed && mb.enabledField && go.activeInHierarchy;
            if (on && !mb.onState)
            {
                mb.onState = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.onState)
            {
                mb.onState = false;
                Send(mb, "OnDisable");
                if (!go.activeInHierarchy)
                {
                    mb.StopAllCoroutines();
                }
            }
        }

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            var c = new Coroutine(mb, routine);
            mb.coroutines.Add(c);
            routines.Add(c);
            Step(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _:
                    return now + 1e-9 >= c.resumeAt;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        // Runs a coroutine to its next yield; a yielded IEnumerator runs nested at once.
        static void Step(Coroutine c)
        {
            c.lastFrame = FrameCount;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.Stop();
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = current;
                if (current is WaitForSeconds w)
                {
                    c.resumeAt = now + w.seconds;
                }
                return;
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
                var mbs = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
                foreach (var mb in mbs.Where(m => m.onState))
                {
                    mb.onState = false;
                    Send(mb, "OnDisable");
                }
                foreach (var mb in mbs)
                {
                    EndBehaviour(mb);
                }
                foreach (var g in tree)
                {
                    g.components.ForEach(c => c.destroyed = true);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentField?.children.Remove(go.transform);
                return;
            }
            // A Transform is removed here like any other component, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.onState)
                    {
                        mb.onState = false;
                        Send(mb, "OnDisable");
                    }
                    EndBehaviour(mb);
                }
                comp.gameObject?.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (mb.awoken && !mb.destroyed)
            {
                Send(mb, "OnDestroy");
            }
            mb.destroyed = true;
            behaviours.Remove(mb);
        }
    }
}
