// Stand-in for the Unity engine, not Unity itself: the built-in components, PlayerPrefs and the UI
// types that the game's scripts use, plain enough to let them run (see README).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public RigidbodyConstraints constraints;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>
        /// Moves the transform at once, as the position setter does, whereas Unity applies
        /// MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => this.position = position;

        /// <summary>A force acts for one frame; an impulse at once. The mass is 1.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += mode == ForceMode.Force ? force * Time.deltaTime : force;

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) =>
            angularVelocity += mode == ForceMode.Force ? torque * Time.deltaTime : torque;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal virtual (Vector3 min, Vector3 max) Box() => (transform.position, transform.position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override (Vector3 min, Vector3 max) Box() =>
            (transform.position + center - size / 2, transform.position + center + size / 2);
    }

    public class Collision
    {
        public readonly Collider collider;

        internal Collision(Collider other) => collider = other;

        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main =>
            Engine.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Nothing is shown here: playing an animation does nothing.</summary>
    public class Animation : Behaviour
    {
        /// <summary>
        /// Always returns true and plays nothing, while Unity's Animation.Play returns false when
        /// there is no clip to play.
        /// </summary>
        public bool Play(string animation) => true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        /// <summary>Nothing is heard here: the clip's name and volume are logged.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) => Debug.Log(clip.name + " at volume " + volume);
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool enableEmission = true;
        bool playing;
        double playedAt;

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.playing = true;
                system.playedAt = Time.now;
            }
        }

        /// <summary>A system is alive while it plays and its duration has not run out.</summary>
        public bool IsAlive(bool withChildren = true) =>
            Systems(withChildren).Any(s => s.playing && Time.now - s.playedAt < s.duration);
    }

    /// <summary>Values live in memory and are read at first use from PlayerPrefs.txt in the working
    /// folder, a plain key=value file that Save() writes.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= Load();

        static Dictionary<string, string> Load()
        {
            Dictionary<string, string> loaded = new Dictionary<string, string>();
            if (File.Exists(FileName))
            {
                foreach (string line in File.ReadAllLines(FileName))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0) loaded[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
            return loaded;
        }

        /// <summary>
        /// All types share one string table, so a key set by SetFloat to a whole number such as 3
        /// reads back as 3 here. Unity keeps the types apart and returns the default instead.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out string value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void SetString(string key, string value) => Values[key] = value;

        public static void DeleteAll() => values = new Dictionary<string, string>();

        public static void Save() => File.WriteAllLines(FileName, Values.Select(pair => pair.Key + "=" + pair.Value));
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Built with no arguments here, while Unity's PointerEventData constructor takes the
    /// EventSystem.
    /// </summary>
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
