// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with Unity's lifecycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy,
// OnApplicationPause), messages and coroutines found by name, Instantiate as a deep copy and Destroy at the end
// of the frame. A plain working replacement: the frame loop itself is driven by the host through Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;

        readonly int instanceId = nextInstanceId++;
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static void Destroy(Object obj)
        {
            Player.Destroy(obj);
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        readonly Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = new Transform();
            ownTransform.owner = this;
            components.Add(ownTransform);
            Player.Register(this);
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                return activeSelfFlag && !destroyed && (ownTransform.parentTransform == null || ownTransform.parentTransform.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Unity 4's old flag: reads activeInHierarchy, writes like SetActive.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy)
            {
                Player.Refresh(this);
            }
        }

        public void SetActiveRecursively(bool state)
        {
            bool was = activeInHierarchy;
            foreach (Transform t in AllTransforms())
            {
                t.gameObject.activeSelfFlag = state;
            }
            if (was || activeInHierarchy)
            {
                Player.Refresh(this);
            }
        }

        internal List<Transform> AllTransforms()
        {
            var result = new List<Transform>();
            Collect(ownTransform, result);
            return result;
        }

        static void Collect(Transform t, List<Transform> result)
        {
            result.Add(t);
            foreach (Transform child in t.children.ToArray())
            {
                Collect(child, result);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (activeInHierarchy)
            {
                Player.Refresh(this);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                Player.Register(behaviour);
            }
        }

        public T GetComponent<T>() where T : class
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        /// <summary>
        /// A name that no behaviour on the object has is skipped without a word here, while Unity's
        /// SendMessage logs a no-receiver error by default.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                Messages.Call(behaviour, methodName, value);
            }
        }

        /// <summary>Finds an active object by name.</summary>
        public static GameObject Find(string name)
        {
            return Player.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }

        public override string name
        {
            get { return owner == null ? base.name : owner.name; }
            set { if (owner == null) base.name = value; else owner.name = value; }
        }

        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() where T : class { return owner.GetComponents<T>(); }
        public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }

        public Renderer renderer { get { return owner.renderer; } }
        public AudioSource audio { get { return owner.audio; } }
        public Collider collider { get { return owner.collider; } }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (owner != null && owner.activeInHierarchy)
                {
                    Player.Refresh(owner);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no matching method gives null here and logs nothing, while Unity logs
            // that the coroutine couldn't be started. A method that is found is run by this lookup
            // itself, and the result is null if it returns no IEnumerator.
            var routine = Messages.Call(this, methodName, null) as IEnumerator;
            return routine == null ? null : Player.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Player.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Player.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            Player.Invoke(this, methodName, time);
        }

        public bool IsInvoking(string methodName)
        {
            return Player.IsInvoking(this, methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local = Vector3.zero;
        Vector3 scale = Vector3.one;

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 lossyScale
        {
            // This is the plain product of local scales up the parent chain. Unity's lossyScale
            // also takes the parents' rotation into account, which this transform does not have.
            get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); }
        }

        /// <summary>Parent position plus parent lossy scale times the local position (children do not rotate).</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, local); }
            set { local = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale); }
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        /// <summary>Setting the parent keeps the world position and scale, as in Unity.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform == value)
                {
                    return;
                }
                bool was = gameObject.activeInHierarchy;
                Vector3 worldPosition = position;
                Vector3 worldScale = lossyScale;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = worldPosition;
                scale = parentTransform == null ? worldScale : Divide(worldScale, parentTransform.lossyScale);
                if (was != gameObject.activeInHierarchy)
                {
                    Player.Refresh(gameObject);
                }
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    /// <summary>Finds and calls methods by name, private ones and base-class ones too; the most derived wins.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                if (found != null)
                {
                    break;
                }
            }
            cache[key] = found;
            return found;
        }

        /// <summary>Calls the method with the value when it takes one, else without; exceptions are logged, as Unity does.</summary>
        internal static object Call(MonoBehaviour target, string name, object value)
        {
            MethodInfo method = Find(target.GetType(), name, 1);
            object[] arguments = new object[] { value };
            if (method == null || (value == null && Find(target.GetType(), name, 0) != null))
            {
                method = Find(target.GetType(), name, 0);
                arguments = new object[0];
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }
    }
}
