// Stand-in for the Unity engine, not Unity itself: the frame loop that the host (the example or a
// test) drives, plain box physics, time and scene loading (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: it runs frames the way the player loop does.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, name)] = method;
            }
            return method;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Seconds(float seconds) => Frames((int)Math.Round(seconds / Time.deltaTime));

        /// <summary>Destroys every object, those kept over scene loads too, as when the game quits.</summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in objects.ToList()) gameObject.DestroyNow();
            destroyQueue.Clear();
            Physics.contacts.Clear();
            Input.acceleration = Vector3.zero;
        }

        static void Frame()
        {
            // Objects destroyed while a scene loads are gone before anything starts.
            DestroyPending();
            Time.frameCount++;
            Time.now += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, before Update, whereas Unity runs it
            // on its own fixed step, zero or several times a frame.
            Send("FixedUpdate");
            Physics.Step();
            Send("Update");
            foreach (MonoBehaviour behaviour in Behaviours()) behaviour.StepCoroutines();
            Send("LateUpdate");
            DestroyPending();
        }

        static void DestroyPending()
        {
            foreach (GameObject gameObject in destroyQueue.ToList()) gameObject.DestroyNow();
            destroyQueue.Clear();
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled) behaviour.Call(message);
            }
        }

        internal static void Send(GameObject gameObject, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                // Disabled behaviours get no message here, while Unity also sends collision and
                // trigger messages to disabled MonoBehaviours.
                if (behaviour.isActiveAndEnabled) behaviour.Call(message, argument);
            }
        }
    }

    /// <summary>Axis-aligned boxes: rotation and scale are ignored, and bodies move only where the
    /// scripts put them (forces change velocity, which nothing integrates).</summary>
    static class Physics
    {
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            var colliders = Engine.objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled)
                .Select(c => (collider: c, body: c.attachedRigidbody, box: c.Box())).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if ((a.body == null && b.body == null) || ReferenceEquals(a.body, b.body)) continue;
                    if (a.box.min.x < b.box.max.x && b.box.min.x < a.box.max.x && a.box.min.y < b.box.max.y &&
                        b.box.min.y < a.box.max.y && a.box.min.z < b.box.max.z && b.box.min.z < a.box.max.z)
                    {
                        now.Add((a.collider, b.collider));
                    }
                }
            }
            HashSet<(Collider, Collider)> before = contacts;
            contacts = now;
            foreach (var pair in now.Where(p => !before.Contains(p))) Touch(pair.Item1, pair.Item2, true);
            foreach (var pair in before.Where(p => !now.Contains(p))) Touch(pair.Item1, pair.Item2, false);
        }

        static void Touch(Collider a, Collider b, bool enter)
        {
            if (a.isTrigger || b.isTrigger)
            {
                string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
                Engine.Send(a.gameObject, message, b);
                Engine.Send(b.gameObject, message, a);
            }
            else if (enter)
            {
                // Only the start of a solid contact is reported. Unity also sends OnCollisionExit
                // and the Stay messages, which nothing sends here.
                Engine.Send(a.gameObject, "OnCollisionEnter", new Collision(b));
                Engine.Send(b.gameObject, "OnCollisionEnter", new Collision(a));
            }
        }
    }

    /// <summary>Every frame lasts 1/60 s of game time.</summary>
    public static class Time
    {
        internal static double now;

        public static float deltaTime => 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Set by the host.</summary>
    public static class Input
    {
        /// <summary>
        /// Writable here so the host can set the tilt, whereas Unity's Input.acceleration is
        /// read-only.
        /// </summary>
        public static Vector3 acceleration;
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
        static Scene active;

        public static Scene GetActiveScene() => active;

        /// <summary>Destroys every object not kept by DontDestroyOnLoad; the host then builds the
        /// scene's objects.</summary>
        public static void LoadScene(string sceneName)
        {
            // Destroys the objects at once, while Unity loads the scene, and so clears the old
            // objects, only in the next frame.
            foreach (GameObject gameObject in Engine.objects.Where(g => g.transform.parent == null && !g.kept).ToList())
            {
                gameObject.DestroyNow();
            }
            active.name = sceneName;
        }
    }
}
