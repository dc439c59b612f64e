// Plain stand-in for the Unity engine's player loop and Time: the host's part, which calls the
// game's scripts at a fixed step. No rendering and no sound output.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.step; } }
        public static float time;
    }

    /// <summary>
    /// The loop: each step Awake, Start, FixedUpdate, the physics step with its messages, Update,
    /// then the coroutines move on.
    /// </summary>
    public static class Engine
    {
        public const float step = 0.02f;

        internal static List<Component> components = new List<Component>();
        internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Empties the scene and resets time, device state and the random seed.
        /// </summary>
        public static void Clear()
        {
            components.Clear();
            coroutines.Clear();
            Physics.Clear();
            Input.keys.Clear();
            Input.touches.Clear();
            Time.time = 0;
            Random.InitState(0);
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)System.Math.Round(seconds / step); i < n; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            foreach (MonoBehaviour b in Live())
            {
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            }
            foreach (MonoBehaviour b in Live())
            {
                if (!b.started) { b.started = true; Send(b, "Start"); }
            }
            foreach (MonoBehaviour b in Live()) Send(b, "FixedUpdate");
            Physics.Simulate(step);
            foreach (MonoBehaviour b in Live()) Send(b, "Update");

            foreach (KeyValuePair<MonoBehaviour, IEnumerator> c in coroutines.ToArray())
            {
                if (!c.Key.gameObject.activeInHierarchy || !c.Value.MoveNext())
                {
                    coroutines.Remove(c);
                }
            }
            Time.time += step;
        }

        /// <summary>
        /// Enabled behaviours on active objects, in the order they were added; checked again as
        /// each one is reached.
        /// </summary>
        static IEnumerable<MonoBehaviour> Live()
        {
            for (int i = 0; i < components.Count; i++)
            {
                MonoBehaviour b = components[i] as MonoBehaviour;
                if (b != null && b.enabled && b.gameObject.activeInHierarchy) yield return b;
            }
        }

        /// <summary>
        /// Sends a message by name to every enabled behaviour on an active object.
        /// </summary>
        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.enabled && go.activeInHierarchy) Send(b, message, argument);
            }
        }

        static void Send(MonoBehaviour b, string message, object argument = null)
        {
            string key = b.GetType().FullName + "." + message;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[key] = m;
            }
            if (m != null) m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { argument }, null);
        }
    }
}
