// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and ScriptableObject. Lifecycle calls, destruction and scenes run through FrameLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private readonly int instanceId = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;

        public string name { get; set; } = "";

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// A destroyed object compares equal to null, as in Unity.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => instanceId;

        public static void Destroy(Object obj) => FrameLoop.QueueDestroy(obj);

        public static void DestroyImmediate(Object obj) => FrameLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity's DontDestroyOnLoad works only on root objects and just logs a warning for a
            // child. This stub instead marks the root of the target's hierarchy, so calling it on
            // a child keeps the whole hierarchy.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Components of T on active objects, in creation order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched here, so FindObjectsOfType<GameObject>() gives an empty
            // array in this stub, unlike Unity, which returns the active GameObjects.
            return FrameLoop.objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components).OfType<T>().Where(c => !c.destroyed).ToArray();
        }

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            Serializer.Clone(original, parent, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Serializer.Clone(original, null, (position, rotation));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool keptOnLoad;
        private bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            FrameLoop.objects.Add(this);
        }

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Calls Awake (the first time), OnEnable or OnDisable down the hierarchy when that changes
        /// whether it is active.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy)
            {
                FrameLoop.ActivationChanged(this, !wasActive);
            }
        }

        internal void SetActiveQuietly(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Serialized fields get the serializer's defaults; on an active object Awake and OnEnable
        /// run at once.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            Serializer.FillDefaults(component);
            if (activeInHierarchy)
            {
                FrameLoop.Wake(component);
            }
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            FrameLoop.Register(component);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>
        /// This stub climbs through inactive parents too, unlike Unity's GetComponentInParent
        /// without includeInactive, which skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            found.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in t.children)
            {
                CollectInChildren(child, includeInactive, found);
            }
        }

        /// <summary>
        /// A tag that is not defined just compares false in this stub, unlike Unity, which logs an
        /// error for it.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// Calls the named method, at any access level, on every component of this object.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToArray())
            {
                FrameLoop.Call(component, methodName, value);
            }
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            FrameLoop.objects.Where(o => !o.destroyed && o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject owner;

        public GameObject gameObject
        {
            get => owner;
            internal set => owner = value;
        }

        public Transform transform => owner.transform;

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>
    /// Local position and rotation under the parent; scale is kept but does not move children.
    /// </summary>
    public sealed class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parentTransform is null ? this : parentTransform.root;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => FrameLoop.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable runs here, unlike Unity, which calls both on a newly created
            // ScriptableObject.
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.FillDefaults(instance);
            return instance;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal bool realtime;
        internal int frame;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }
}
