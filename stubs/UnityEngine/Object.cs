// Stand-in for the Unity engine, not Unity itself: objects, components, messages and coroutines,
// plain enough to let the game's scripts run here (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal virtual bool destroyed => false;

        // As in Unity, a destroyed object compares equal to null.
        static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unity can instantiate any Object, a component included. This stub casts to GameObject,
        /// so passing a component throws InvalidCastException.
        /// </summary>
        public static Object Instantiate(Object original) => ((GameObject)original).Clone(null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            ((GameObject)original).Clone(position, rotation);

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.destroyQueue.Add((GameObject)obj);

        /// <summary>The object becomes a root that loading a scene leaves in place.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = (GameObject)target;
            // Unity only keeps root objects, or components on them, and warns for a child. This
            // stub accepts a GameObject only and detaches a child from its parent, so a child is
            // kept too.
            gameObject.transform.parent = null;
            gameObject.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        internal bool dead;
        internal override bool destroyed => dead;

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy =>
            !dead && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<GameObject> Subtree() =>
            new[] { this }.Concat(transform.children.SelectMany(child => child.gameObject.Subtree()));

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                behaviour.Activate();
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            Subtree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>Awake (once) and OnEnable run for each object that becomes active in the
        /// hierarchy, OnDisable for each one that stops being so.</summary>
        public void SetActive(bool value)
        {
            List<GameObject> subtree = Subtree().ToList();
            List<GameObject> before = subtree.Where(g => g.activeInHierarchy).ToList();
            activeSelf = value;
            foreach (GameObject g in subtree)
            {
                bool wasActive = before.Contains(g);
                if (g.activeInHierarchy != wasActive)
                {
                    foreach (MonoBehaviour behaviour in g.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (wasActive) behaviour.Deactivate();
                        else if (g.activeInHierarchy) behaviour.Activate();
                    }
                }
            }
        }

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        /// <summary>Copies the hierarchy and each component's public fields; references into the
        /// original's hierarchy point at the copy.</summary>
        internal GameObject Clone(Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject clone = Copy(null, copies);
            clone.name = name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (!(pair.Key is Component)) continue;
                // Unity also copies private fields marked SerializeField. This stub copies public
                // instance fields only, so private state of a clone's components stays at its
                // initial values.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    if (value is Object reference && copies.TryGetValue(reference, out Object copy)) value = copy;
                    field.SetValue(pair.Value, value);
                }
            }
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            clone.SetActive(activeSelf);
            return clone;
        }

        GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name) { tag = tag };
            copy.activeSelf = parent != null && activeSelf;
            copy.transform.parent = parent;
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (Component component in components.Skip(1))
            {
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(componentCopy);
                copies[component] = componentCopy;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform, copies);
            }
            return copy;
        }

        internal void DestroyNow()
        {
            if (dead) return;
            if (activeSelf) SetActive(false);
            transform.parent = null;
            foreach (GameObject g in Subtree().ToList())
            {
                g.dead = true;
                Engine.objects.Remove(g);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool destroyed => gameObject.dead;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (isActiveAndEnabled) Call("OnEnable");
        }

        internal void Deactivate()
        {
            coroutines.Clear();
            Call("OnDisable");
        }

        /// <summary>Calls a message method, private ones included, found by name as Unity does.</summary>
        internal object Call(string message, object argument = null)
        {
            MethodInfo method = Engine.Method(GetType(), message);
            if (method == null) return null;
            object[] arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
            return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        public Coroutine StartCoroutine(string methodName) => Run(new Coroutine(methodName, (IEnumerator)Call(methodName)));

        public Coroutine StartCoroutine(IEnumerator routine) => Run(new Coroutine(null, routine));

        public void StopCoroutine(string methodName) => coroutines.RemoveAll(c => c.name == methodName);

        Coroutine Run(Coroutine coroutine)
        {
            if (coroutine.Step()) coroutines.Add(coroutine);
            return coroutine;
        }

        internal void StepCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine) && coroutine.due && !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        /// <summary>The parent's rotation is not applied to its children.</summary>
        public Quaternion rotation = Quaternion.identity;

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo) =>
            rotation = relativeTo == Space.Self ? rotation * Quaternion.Euler(eulers) : Quaternion.Euler(eulers) * rotation;
    }

    public enum Space { World, Self }

    public sealed class Coroutine
    {
        internal readonly string name;
        readonly IEnumerator routine;
        int frame;
        double resumeAt;

        internal Coroutine(string name, IEnumerator routine)
        {
            this.name = name;
            this.routine = routine;
        }

        internal bool due => Time.frameCount > frame && Time.now >= resumeAt - 1e-6;

        /// <summary>Runs to the next yield; false once the routine has ended.</summary>
        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            frame = Time.frameCount;
            resumeAt = routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// Unity keeps the text in the attribute's tooltip field. This stub drops it.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// In Unity, adding a component with this attribute also adds the required component. Here
        /// the type is ignored and nothing is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName) => menuItem = itemName;
    }
}
