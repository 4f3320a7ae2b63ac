// Stand-in for the Unity engine (not Unity's code): the player loop, coroutines, Invoke, Destroy, Time, Input and Debug,
// and EngineDriver, the host's part (used only by tests and the example): steps frames, sets the pointer and keys, and
// sends the engine messages that nothing simulates here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineDriver
    {
        public static float FrameTime = 0.02f;
        public static readonly List<string> Errors = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static bool endOfFrame;
        static double clock;

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
            Errors.Clear();
            clock = 0;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.Clear();
        }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }
        public static void Run(float seconds) => Step((int)Math.Ceiling(seconds / FrameTime - 1e-3));

        public static void PointerDown(Vector2 world) { Input.position = world; Input.pendingDown = true; Input.held = true; }
        public static void PointerMove(Vector2 world) => Input.position = world;
        public static void PointerUp() { Input.pendingUp = true; Input.held = false; }
        public static void KeyDown(KeyCode key) => Input.pendingKeys.Add(key);

        public static void Tap(Vector2 world)
        {
            PointerDown(world);
            Step();
            PointerUp();
            Step();
        }

        public static void Drag(Vector2 from, Vector2 to, int frames = 5)
        {
            PointerDown(from);
            Step();
            for (int i = 1; i <= frames; i++)
            {
                PointerMove(from + (to - from) * ((float)i / frames));
                Step();
            }
        }

        public static void Collide(GameObject target, GameObject other) => Send(target, "OnCollisionEnter2D", new Collision2D(other));
        public static void ParticleHit(GameObject target, GameObject other) => Send(target, "OnParticleCollision", other);

        static void Send(GameObject target, string message, object arg)
        {
            foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>()) Call(b, message, arg);
        }

        static void Frame()
        {
            clock += FrameTime;
            Time.time = (float)clock;
            // Every frame advances time by exactly FrameTime, unlike Unity, where deltaTime
            // follows the real elapsed time.
            Time.deltaTime = FrameTime;
            Time.frameCount++;
            Input.BeginFrame();
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour b in list)
                if (Live(b) && !b.started && b.enabled)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            // Only Start and Update run each frame, and LateUpdate and FixedUpdate are never
            // called, unlike Unity.
            foreach (MonoBehaviour b in list) if (b.started && Live(b) && b.enabled) Call(b, "Update");
            foreach (MonoBehaviour b in list)
                foreach (var inv in b.invokes.Where(i => i.Value <= Time.time + 1e-4f).ToArray())
                    if (!b.destroyed && b.invokes.Remove(inv)) Call(b, inv.Key);
            Resume(list, false);
            endOfFrame = true;
            Resume(list, true);
            endOfFrame = false;
            foreach (var d in doomed.Where(d => d.Value <= Time.time + 1e-4f).ToArray())
            {
                doomed.Remove(d);
                DestroyNow(d.Key);
            }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        static void Resume(MonoBehaviour[] list, bool atEnd)
        {
            foreach (MonoBehaviour b in list)
                foreach (Coroutine c in b.coroutines.ToArray())
                    if (!c.done && Ready(c, atEnd)) Advance(c);
        }

        static bool Ready(Coroutine c, bool atEnd)
        {
            if (c.waitFor is WaitForEndOfFrame) return atEnd && Time.frameCount >= c.frame;
            if (atEnd || Time.frameCount <= c.frame) return false;
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time + 1e-4f >= c.until;
                case WWW w: return w.isDone;
                case Coroutine inner: return inner.done;
                default: return true;
            }
        }

        internal static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                c.owner.coroutines.Remove(c);
                return;
            }
            c.waitFor = c.routine.Current;
            c.frame = c.waitFor is WaitForEndOfFrame && endOfFrame ? Time.frameCount + 1 : Time.frameCount;
            if (c.waitFor is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        internal static void Awaken(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        // wasActive: the object was in the active hierarchy before the change; an enabled behaviour that leaves it gets OnDisable.
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b)
                {
                    // Activation calls Awake only once and never calls OnEnable, unlike Unity,
                    // which calls OnEnable each time an enabled behaviour becomes active.
                    if (active) Awaken(b);
                    else
                    {
                        b.StopAllCoroutines();
                        if (wasActive && b.enabled) Call(b, "OnDisable");
                    }
                }
            foreach (Transform child in go.transform.children.ToArray()) HierarchyChanged(child.gameObject, wasActive && child.gameObject.activeSelf);
        }

        internal static void QueueDestroy(Object obj, float delay) => doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            if (obj is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                b.invokes.Clear();
                // Destroying an active, enabled behaviour skips OnDisable, unlike Unity, which
                // calls OnDisable before OnDestroy.
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            obj.destroyed = true;
            if (obj is Component comp && !(comp is Transform && !comp.gameObject.destroyed)) comp.gameObject.components.Remove(comp);
        }

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// A message method is found only with exactly as many parameters as arguments, so a
        /// parameterless OnCollisionEnter2D never runs here, unlike Unity, which accepts it.
        /// </summary>
        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            string key = b.GetType().FullName + "." + name + args.Length;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            try { return m?.Invoke(b, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        internal static void LogException(Exception e)
        {
            Errors.Add(e.ToString());
            Console.Error.WriteLine(e);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only A and S exist, unlike Unity's full set of keys.
    /// </summary>
    public enum KeyCode { A, S }

    public static class Input
    {
        internal static Vector2 position;
        internal static bool held, pendingDown, pendingUp, down, up;
        internal static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static KeyCode[] keys = new KeyCode[0];

        /// <summary>
        /// The position is in world units, as set by PointerDown and PointerMove, unlike Unity,
        /// which reports screen pixels.
        /// </summary>
        public static Vector3 mousePosition => position;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        /// <summary>
        /// Only button 0 is ever reported as pressed, unlike Unity, which also reports the other
        /// mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && (held || down);
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void BeginFrame()
        {
            down = pendingDown;
            up = pendingUp;
            pendingDown = pendingUp = false;
            keys = pendingKeys.ToArray();
            pendingKeys.Clear();
        }

        internal static void Clear()
        {
            held = pendingDown = pendingUp = down = up = false;
            pendingKeys.Clear();
            keys = new KeyCode[0];
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }
}
