// Stand-in for the Unity engine's player loop (UnityEngine): the host's side of the engine. It steps frames at
// a fixed delta (Start, Update, coroutines, Invoke, then Destroy at the end of the frame), takes key presses
// for the next frame and application pause, and dumps what is shown (active sprites, texts, tappable
// objects, playing sounds) as text. Cloner copies hierarchies for Instantiate the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Player
    {
        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public string Name;
            public int ResumeFrame;
            public double ResumeAt;
            public bool Done;
        }

        class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public double At;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> toDestroy = new List<Object>();
        static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static double time;

        public static float FrameTime = 1f / 30f;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static TextWriter Log = Console.Out;

        /// <summary>Sets the screen the game sees (before the scene is built).</summary>
        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
        }

        /// <summary>Runs one frame of FrameTime seconds.</summary>
        public static void Step()
        {
            FrameCount++;
            time += FrameTime;
            // Every frame gets the same deltaTime, FrameTime, and Time.time advances by that same
            // step, unlike Unity, where both follow the real time each frame took.
            Time.deltaTime = FrameTime;
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Messages.Call(b, "Start", null);
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.live && b.started)
                {
                    Messages.Call(b, "Update", null);
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!r.Done && FrameCount >= r.ResumeFrame && time >= r.ResumeAt - 1e-6)
                {
                    Advance(r);
                }
            }
            foreach (PendingInvoke i in invokes.Where(i => i.At <= time + 1e-6).ToArray())
            {
                invokes.Remove(i);
                Messages.Call(i.Owner, i.Method, null);
            }
            ProcessDestroy();
            keysDown.Clear();
        }

        /// <summary>The key reads as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        /// <summary>Sends OnApplicationPause to every running behaviour, as when the app goes to the background.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.live)
                {
                    Messages.Call(b, "OnApplicationPause", paused);
                }
            }
        }

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return objects.Where(o => !o.destroyed);
        }

        /// <summary>Brings the behaviours under root in line with their activity: Awake the first time, OnEnable and OnDisable on change.</summary>
        internal static void Refresh(GameObject root)
        {
            foreach (Transform t in root.AllTransforms())
            {
                GameObject go = t.gameObject;
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.destroyed)
                    {
                        continue;
                    }
                    if (go.activeInHierarchy && !b.awoken)
                    {
                        b.awoken = true;
                        Messages.Call(b, "Awake", null);
                    }
                    bool shouldLive = b.awoken && b.enabledFlag && go.activeInHierarchy;
                    if (shouldLive && !b.live)
                    {
                        b.live = true;
                        Messages.Call(b, "OnEnable", null);
                    }
                    else if (!shouldLive && b.live)
                    {
                        b.live = false;
                        Messages.Call(b, "OnDisable", null);
                    }
                    if (!go.activeInHierarchy)
                    {
                        StopCoroutines(b, null);
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body, string name)
        {
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var routine = new Routine { Owner = owner, Body = body, Name = name };
            routines.Add(routine);
            Advance(routine);
            return new Coroutine();
        }

        static void Advance(Routine routine)
        {
            bool more;
            try
            {
                more = routine.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (routine.Done)
            {
                return;
            }
            if (!more)
            {
                routine.Done = true;
                routines.Remove(routine);
                return;
            }
            // Only WaitForSeconds delays a coroutine in this stub; any other yielded value resumes
            // it on the next frame, including a yielded Coroutine, which Unity waits out until
            // that coroutine finishes.
            var wait = routine.Body.Current as WaitForSeconds;
            routine.ResumeFrame = FrameCount + 1;
            routine.ResumeAt = wait == null ? 0 : time + wait.seconds;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Routine r in routines.Where(r => r.Owner == (object)owner && (name == null || r.Name == name)).ToArray())
            {
                r.Done = true;
                routines.Remove(r);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new PendingInvoke { Owner = owner, Method = method, At = time + delay });
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.Owner == owner && i.Method == method);
        }

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        static void ProcessDestroy()
        {
            Object[] batch = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (Object obj in batch)
            {
                var gameObject = obj as GameObject;
                var component = obj as Component;
                if (obj.destroyed)
                {
                    continue;
                }
                // A Transform passed to Destroy is passed over without a message in this stub,
                // where Unity logs an error that destroying the transform component is not
                // allowed.
                if (gameObject != null)
                {
                    List<Transform> all = gameObject.AllTransforms();
                    foreach (Transform t in all)
                    {
                        foreach (Component c in t.gameObject.components.ToArray())
                        {
                            DestroyComponent(c);
                        }
                    }
                    foreach (Transform t in all)
                    {
                        t.gameObject.destroyed = true;
                    }
                    Transform parent = gameObject.transform.parentTransform;
                    if (parent != null)
                    {
                        parent.children.Remove(gameObject.transform);
                    }
                }
                else if (component != null && !(component is Transform))
                {
                    DestroyComponent(component);
                    component.owner.components.Remove(component);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(r => r.Owner.destroyed);
            invokes.RemoveAll(i => i.Owner.destroyed);
        }

        static void DestroyComponent(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                if (behaviour.live)
                {
                    behaviour.live = false;
                    Messages.Call(behaviour, "OnDisable", null);
                }
                if (behaviour.awoken)
                {
                    Messages.Call(behaviour, "OnDestroy", null);
                }
                StopCoroutines(behaviour, null);
            }
            component.destroyed = true;
        }

        /// <summary>Every active object that can be tapped (an enabled box collider), in scene order.</summary>
        public static IEnumerable<GameObject> Tappable()
        {
            return Roots().SelectMany(r => r.AllTransforms()).Select(t => t.gameObject)
                .Where(g => g.activeInHierarchy && g.GetComponent<BoxCollider>() != null && g.GetComponent<BoxCollider>().enabled);
        }

        static IEnumerable<GameObject> Roots()
        {
            return AllObjects().Where(o => o.transform.parentTransform == null).ToArray();
        }

        /// <summary>Lists what is shown: active sprites, texts with a visible renderer, tappable objects and playing sounds.</summary>
        public static string Dump()
        {
            var text = new StringBuilder();
            foreach (GameObject root in Roots())
            {
                DumpObject(root.transform, 0, text);
            }
            return text.ToString();
        }

        static void DumpObject(Transform t, int depth, StringBuilder text)
        {
            GameObject g = t.gameObject;
            if (!g.activeInHierarchy)
            {
                return;
            }
            var parts = new List<string>();
            var sprite = g.GetComponent<OTSprite>();
            if (sprite != null)
            {
                Vector3 p = t.position;
                Vector3 s = t.lossyScale;
                string extra = sprite.image == null || g.name.StartsWith(sprite.image.name) ? string.Empty : " image " + sprite.image.name;
                extra += sprite.tintColor == Color.white ? string.Empty : string.Format(" tint {0:0.00}", sprite.tintColor.r);
                extra += sprite.alpha >= 1f ? string.Empty : string.Format(" alpha {0:0.00}", sprite.alpha);
                parts.Add(string.Format("sprite at ({0:0}, {1:0}) size {2:0}x{3:0}{4}", p.x, p.y, s.x, s.y, extra));
            }
            var textMesh = g.GetComponent<TextMesh>();
            if (textMesh != null && (g.renderer == null || g.renderer.enabled) && !string.IsNullOrEmpty(textMesh.text))
            {
                parts.Add("text \"" + textMesh.text.Replace("\n", "\\n") + "\"");
            }
            var box = g.GetComponent<BoxCollider>();
            if (box != null && box.enabled)
            {
                parts.Add("[tap]");
            }
            foreach (AudioSource source in g.GetComponents<AudioSource>())
            {
                if (source.isPlaying)
                {
                    parts.Add("plays " + source.clip.name + (source.loop ? " (loop)" : string.Empty));
                }
            }
            int childDepth = depth;
            if (parts.Count > 0)
            {
                text.Append(new string(' ', depth * 2)).Append(g.name).Append(": ").AppendLine(string.Join(", ", parts));
                childDepth++;
            }
            foreach (Transform child in t.children.ToArray())
            {
                DumpObject(child, childDepth, text);
            }
        }
    }

    /// <summary>Instantiate: copies a hierarchy; serialized fields are deep-copied and references into the copied hierarchy point at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            var component = original as Component;
            GameObject source = component != null ? component.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyObject(source.transform, null, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (copy.activeInHierarchy)
            {
                Player.Refresh(copy);
            }
            return component != null ? map[component] : copy;
        }

        static GameObject CopyObject(Transform source, Transform parentCopy, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.gameObject.name);
            copy.activeSelfFlag = false;
            map[source.gameObject] = copy;
            map[source] = copy.transform;
            copy.transform.localPosition = source.localPosition;
            // Only local position and scale are carried over to the copy here; Unity's Instantiate
            // also copies the rotation.
            copy.transform.localScale = source.localScale;
            if (parentCopy != null)
            {
                copy.transform.parentTransform = parentCopy;
                parentCopy.children.Add(copy.transform);
            }
            foreach (Component c in source.gameObject.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var componentCopy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(componentCopy);
                map[c] = componentCopy;
                pairs.Add(new KeyValuePair<Component, Component>(c, componentCopy));
            }
            foreach (Transform child in source.children)
            {
                CopyObject(child, copy.transform, map, pairs);
            }
            copy.activeSelfFlag = source.gameObject.activeSelfFlag;
            return copy;
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour)
            {
                ((Behaviour)target).enabledFlag = ((Behaviour)source).enabledFlag;
            }
            CopyObjectFields(source, target, map);
        }

        static void CopyObjectFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Player).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(field.FieldType))
                    {
                        continue;
                    }
                    if (standIn || field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map));
                    }
                }
            }
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsCustomClass(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type);
        }

        static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
            }
            if (IsList(type))
            {
                return Serializable(type.GetGenericArguments()[0]);
            }
            if (type.IsValueType)
            {
                // Any non-nullable struct counts as serializable here, so its value is copied as
                // it stands; Unity serializes a struct of the game's own only when it carries
                // [Serializable], otherwise the clone gets the default.
                return Nullable.GetUnderlyingType(type) == null;
            }
            return IsCustomClass(type);
        }

        /// <summary>Like Unity's serializer, a missing array, list or serializable object comes back empty rather than null.</summary>
        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                return IsList(type) || IsCustomClass(type) ? New(type) : null;
            }
            var unityObject = value as Object;
            if (unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            if (value is string || type.IsPrimitive || type.IsEnum || value.GetType().IsValueType)
            {
                return value;
            }
            var array = value as Array;
            if (array != null)
            {
                Type element = type.GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), element, map), i);
                }
                return result;
            }
            if (IsList(type))
            {
                Type element = type.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    result.Add(CopyValue(item, element, map));
                }
                return result;
            }
            object copy = New(value.GetType());
            CopyObjectFields(value, copy, map);
            return copy;
        }

        static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
