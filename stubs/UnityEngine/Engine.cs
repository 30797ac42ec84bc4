// Stand-in for the Unity engine: the player loop, input and time, driven by the host (example/ and
// tests/) one frame at a time.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        internal static float time;

        /// <summary>
        /// One frame with these keys held: moves the bodies, calls Update on every active
        /// MonoBehaviour in the order they were added, resumes coroutines started before this frame,
        /// runs due Invokes, calls LateUpdate, then carries out due Destroys.
        /// </summary>
        public static void Step(float deltaTime, params KeyCode[] held)
        {
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Input.previous = Input.current;
            Input.current = new HashSet<KeyCode>(held);
            foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                if (body.useGravity)
                {
                    body.velocity.y -= 9.81f * deltaTime;
                }
                body.transform.position = body.transform.position + body.velocity * deltaTime;
            }
            var running = coroutines.ToArray();
            CallAll("Update");
            foreach (var coroutine in running.Where(coroutines.Contains))
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
            foreach (var invoke in invokes.Where(i => i.due <= time).ToArray())
            {
                invokes.Remove(invoke);
                Call(invoke.owner, invoke.method);
            }
            CallAll("LateUpdate");
            foreach (var destroy in destroys.Where(d => d.due <= time).ToArray())
            {
                destroys.Remove(destroy);
                destroy.target.destroyed = true;
                if (destroy.target is GameObject gameObject)
                {
                    objects.Remove(gameObject);
                    gameObject.components.ForEach(c => c.destroyed = true);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        /// <summary>
        /// Empties the world, so that a scene can be built afresh.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            time = 0;
            Input.current = Input.previous = new HashSet<KeyCode>();
        }

        internal static void Call(MonoBehaviour target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);

        private static void CallAll(string method)
        {
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.gameObject.activeSelf)
                {
                    Call(behaviour, method);
                }
            }
        }
    }

    public enum KeyCode
    {
        Q,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Mouse0
    }

    /// <summary>
    /// Down: held now and not in the frame before; up: the reverse. Mouse button n is KeyCode.Mouse0 + n.
    /// </summary>
    public static class Input
    {
        internal static HashSet<KeyCode> current = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> previous = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => current.Contains(key) && !previous.Contains(key);

        public static bool GetMouseButton(int button) => current.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) =>
            previous.Contains(KeyCode.Mouse0 + button) && !current.Contains(KeyCode.Mouse0 + button);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}
