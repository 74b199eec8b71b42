// Stand-in for the Unity engine's runtime (not a Unity API): the live objects, the lifecycle messages
// found by reflection in Unity's order, the frame loop that the player drives, destruction and copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Phase { Start, Update, EndOfFrame }

        internal const int DontDestroyScene = -1;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>While above zero (a scene or prefab being built), new objects wait for Activate.</summary>
        internal static int buildDepth;
        internal static int buildingScene;
        internal static bool buildingAssets;

        /// <summary>The fixed time step of one frame.</summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>Set when Application.Quit went through; the player stops then.</summary>
        public static bool QuitRequested { get; set; }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => !o.destroyed).ToList();

        /// <summary>Every live object, prefabs and assets included (the player looks through them).</summary>
        public static IEnumerable<GameObject> Objects() => LiveObjects();

        internal static void Register(GameObject go)
        {
            go.sceneHandle = buildDepth > 0 ? buildingScene : SceneManager.ActiveHandle;
            go.isAsset = buildDepth > 0 && buildingAssets;
            objects.Add(go);
        }

        /// <summary>Builds objects (a scene's or an asset's) without messages, then wakes the live ones.</summary>
        public static void Build(int sceneHandle, bool assets, Action build)
        {
            int savedScene = buildingScene;
            bool savedAssets = buildingAssets;
            buildingScene = sceneHandle;
            buildingAssets = assets;
            buildDepth++;
            var before = new HashSet<GameObject>(objects);
            try
            {
                build();
            }
            finally
            {
                buildDepth--;
                buildingScene = savedScene;
                buildingAssets = savedAssets;
            }
            if (buildDepth == 0)
            {
                var made = new HashSet<GameObject>(objects.Where(o => !before.Contains(o)));
                foreach (GameObject go in made.ToList())
                {
                    // The tops of what was made, a copy placed under an existing parent included (Instantiate(original, parent)).
                    if (go.transform.parent == null || !made.Contains(go.transform.parent.gameObject)) Activate(go);
                }
            }
        }

        internal static Component AddComponentInternal(GameObject go, Type type, bool wake)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && go.GetComponent(needed) == null) AddComponentInternal(go, needed, wake);
                }
            }
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (go.transformComponent is RectTransform || type == typeof(Transform) && go.transformComponent != null)
                {
                    return go.transformComponent;
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = go;
            if (component is Transform t)
            {
                Transform old = go.transformComponent;
                if (old != null)
                {
                    t.CopyFrom(old);
                    t.parentTransform = old.parentTransform;
                    if (old.parentTransform != null)
                    {
                        int i = old.parentTransform.children.IndexOf(old);
                        old.parentTransform.children[i] = t;
                    }
                    t.children.AddRange(old.children);
                    foreach (Transform c in t.children) c.parentTransform = t;
                    go.components.Remove(old);
                    old.destroyed = true;
                }
                go.transformComponent = t;
                go.components.Insert(0, t);
                return t;
            }
            go.components.Add(component);
            if (wake && buildDepth == 0) Wake(component);
            return component;
        }

        internal static void ActivateIfReady(GameObject go)
        {
            if (buildDepth == 0) Activate(go);
        }

        /// <summary>Awake and OnEnable for every behaviour under go that is active in the hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) Wake(c);
            foreach (Transform child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        private static void Wake(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabledFlag && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                SendMessage(b, "OnEnable");
            }
        }

        private static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b && b.enableCalled)
                {
                    b.enableCalled = false;
                    SendMessage(b, "OnDisable");
                }
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.active) Sleep(child.gameObject);
            }
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            if (buildDepth > 0 || go.isAsset) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Sleep(go);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (buildDepth > 0 || b.owner == null || !b.owner.activeInHierarchy || !b.awoken) return;
            if (b.enabledFlag && !b.enableCalled)
            {
                b.enableCalled = true;
                SendMessage(b, "OnEnable");
            }
            else if (!b.enabledFlag && b.enableCalled)
            {
                b.enableCalled = false;
                SendMessage(b, "OnDisable");
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messageCache[(type, message)] = found;
            return found;
        }

        /// <summary>Calls a message such as "Awake" if the object's class has it; an exception is logged.</summary>
        public static void SendMessage(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour m && m.gameObject.activeInHierarchy)
                {
                    m.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.isAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToList())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        internal static void QueueDestroy(Object target, float time) => destroyQueue.Add((target, time));

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            switch (target)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Sleep(go);
                    DestroyTree(go);
                    go.transform.parentTransform?.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is Behaviour b && b.enableCalled)
                    {
                        b.enableCalled = false;
                        SendMessage(b, "OnDisable");
                    }
                    if (c is MonoBehaviour m) m.StopAllCoroutines();
                    if (c is Behaviour bb && bb.awoken) SendMessage(c, "OnDestroy");
                    c.destroyed = true;
                    c.owner.components.Remove(c);
                    break;
                default:
                    if (target is ScriptableObject) SendMessage(target, "OnDestroy");
                    target.destroyed = true;
                    break;
            }
            target.OnDestroyedByEngine();
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b && b.awoken) SendMessage(c, "OnDestroy");
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Destroys every root object of a scene (or of all scenes but DontDestroyOnLoad).</summary>
        internal static void DestroyScene(int? handle)
        {
            foreach (GameObject go in LiveObjects().Where(o => o.transform.parent == null && !o.isAsset &&
                (handle == null ? o.sceneHandle != DontDestroyScene : o.sceneHandle == handle)))
            {
                DestroyNow(go);
            }
        }

        /// <summary>Runs one frame: scene loads, Start, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step()
        {
            // No FixedUpdate or physics step is run, unlike Unity's player loop, so Start, Update
            // and LateUpdate are the only per-frame script messages.
            Time.Advance(FrameTime);
            SceneManager.StepOperations();
            List<Behaviour> live = Behaviours();
            foreach (Behaviour b in live)
            {
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
            }
            foreach (Behaviour b in live)
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed) SendMessage(b, "Update");
            }
            StepCoroutines(Phase.Update);
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed) SendMessage(b, "LateUpdate");
            }
            StepCoroutines(Phase.EndOfFrame);
            foreach (var entry in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
        }

        private static List<Behaviour> Behaviours() => LiveObjects()
            .Where(o => !o.isAsset && o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Behaviour>()).ToList();

        private static void StepCoroutines(Phase phase)
        {
            foreach (MonoBehaviour m in Behaviours().OfType<MonoBehaviour>())
            {
                foreach (Coroutine c in m.coroutines.ToList())
                {
                    if (m.destroyed || !m.gameObject.activeInHierarchy) break;
                    c.Advance(phase);
                    if (c.Done) m.coroutines.Remove(c);
                }
            }
        }

        /// <summary>OnApplicationQuit on every live behaviour, as Unity sends it before it closes.</summary>
        internal static void SendQuit()
        {
            foreach (Behaviour b in Behaviours()) SendMessage(b, "OnApplicationQuit");
        }

        /// <summary>Instantiate: copies the serialized state of a hierarchy (or an asset's fields).</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                GameObject copy = null;
                Build(parent != null && !parent.gameObject.isAsset ? parent.gameObject.sceneHandle : SceneManager.ActiveHandle,
                    buildDepth > 0 && buildingAssets, () =>
                {
                    copy = CopyTree(source, map);
                    copy.name = source.name + "(Clone)";
                    copy.active = source.active;
                    if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
                    foreach (var pair in map)
                    {
                        if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                    }
                });
                return original is GameObject ? copy : map[original];
            }
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, clone, new Dictionary<Object, Object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                // A component added earlier as another's RequireComponent is taken, not added twice.
                Component cc = copy.components.FirstOrDefault(x => x.GetType() == c.GetType() && !map.ContainsValue(x))
                    ?? AddComponentInternal(copy, c.GetType(), false);
                if (c is Transform t) ((Transform)cc).CopyFrom(t);
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.active = child.gameObject.active;
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const or [NonSerialized].</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Base classes first, as Unity writes them.
            var chain = new List<Type>();
            for (Type t = type; t != null && !CoreTypes.Contains(t); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        private static readonly HashSet<Type> CoreTypes = new HashSet<Type>
        {
            typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(ScriptableObject), typeof(Transform), typeof(RectTransform)
        };

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field of a plain [Serializable] class type stays null in the copy;
                // Unity's serializer gives such a field a new instance instead.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            // A field value whose class lacks [Serializable] is handed over as the same reference.
            // Unity does not serialize such a field, so its copy keeps its own initial value.
            if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            if (type.IsValueType)
            {
                copy = value;
                object boxed = copy;
                foreach (FieldInfo f in SerializedFields(type)) f.SetValue(boxed, CopyValue(f.GetValue(value), map));
                return boxed;
            }
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
