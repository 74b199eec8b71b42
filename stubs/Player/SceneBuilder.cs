// Stand-in for Unity's scene and asset loading (the host's part, not a Unity API): builds a scene's objects
// from 001_PrivaNia/Assets/Scenes.json, fills every serialized field still empty the way DESIGN.md says,
// and loads ScriptableObject assets by name from 001_PrivaNia/Assets/Data/<name>.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace PrivaNia.Player
{
    /// <summary>
    /// Builds scenes and prefabs from the JSON in Scenes.json: each object is made with its
    /// components and children first, and its serialized fields are filled only afterwards, so that
    /// references by name can find objects declared later. Field values come from the object's own
    /// "fields", then from the global "fields", and are converted to each field's type. Serialized
    /// fields that are still empty are filled automatically. ScriptableObject assets and blank
    /// placeholders are made on first use and cached by name for the whole run. Prefabs are built
    /// inside Engine.Build, with the shared built list saved and restored around them.
    /// </summary>
    public class SceneBuilder
    {
        private const int MaxDepth = 12;
        private readonly JObject data;
        private readonly string dataFolder;
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private readonly Dictionary<string, GameObject[]> resources = new Dictionary<string, GameObject[]>();
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        /// <summary>The objects of the scene or prefab being built, for references by name.</summary>
        private List<GameObject> built = new List<GameObject>();

        public SceneBuilder(string assetsFolder)
        {
            data = JObject.Parse(File.ReadAllText(Path.Combine(assetsFolder, "Scenes.json")));
            dataFolder = Path.Combine(assetsFolder, "Data");
        }

        /// <summary>SceneManager's source: the action that builds the named scene, or null.</summary>
        public Action SceneSource(string sceneName) =>
            data["scenes"]?[sceneName] is JArray roots ? () => BuildAll(roots) : (Action)null;

        public Object[] LoadResources(string folder, Type type)
        {
            if (!resources.TryGetValue(folder, out GameObject[] prefabs))
            {
                var specs = data["resources"]?[folder] as JArray ?? new JArray();
                prefabs = specs.Select(s => BuildPrefab((JObject)s)).ToArray();
                resources[folder] = prefabs;
            }
            return type.IsAssignableFrom(typeof(GameObject)) ? prefabs : prefabs.Select(p => p.GetComponent(type)).Where(c => c != null).ToArray();
        }

        // ---------------------------------------------------------------- types

        public static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type found)) return found;
            found = new[] { typeof(Presentation.View<,,>).Assembly, typeof(GameObject).Assembly }
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.FullName == name || t.Name == name);
            typeCache[name] = found ?? throw new ArgumentException("Scenes.json names an unknown type: " + name);
            return found;
        }

        private static Type FindTypeOrNull(string name)
        {
            try
            {
                return FindType(name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static readonly Dictionary<string, string> ConcreteFor = new Dictionary<string, string>
        {
            ["TMP_Text"] = "TextMeshProUGUI", ["Graphic"] = "Image", ["MaskableGraphic"] = "Image",
            ["Selectable"] = "Button", ["Renderer"] = "SpriteRenderer", ["Collider2D"] = "BoxCollider2D",
            ["Texture"] = "Texture2D",
        };

        private static Type Concrete(Type t) =>
            t.IsAbstract && ConcreteFor.TryGetValue(t.Name, out string name) ? FindType(name) : t;

        // ---------------------------------------------------------------- objects

        private void BuildAll(JArray specs)
        {
            built = new List<GameObject>();
            foreach (JToken spec in specs) BuildObject((JObject)spec, null);
            FillBuilt();
        }

        private GameObject BuildPrefab(JObject spec)
        {
            GameObject prefab = null;
            List<GameObject> saved = built;
            Engine.Build(0, true, () =>
            {
                built = new List<GameObject>();
                prefab = BuildObject(spec, null);
                FillBuilt();
            });
            built = saved;
            return prefab;
        }

        /// <summary>Makes an object with its components and children; fields are filled afterwards.</summary>
        private GameObject BuildObject(JObject spec, Transform parent)
        {
            var go = new GameObject((string)spec["name"] ?? "GameObject");
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            // What Unity's scene file holds for the object itself: its tag and its local position.
            if (spec["tag"] != null) go.tag = (string)spec["tag"];
            if (spec["position"] is JObject p) go.transform.localPosition = new Vector3((float?)p["x"] ?? 0f, (float?)p["y"] ?? 0f, (float?)p["z"] ?? 0f);
            var listed = new List<Type>();
            foreach (JToken c in spec["components"] as JArray ?? new JArray())
            {
                Type type = FindType((string)c);
                listed.Add(type);
                // A type listed twice (e.g. two Pools) gets two components; one added as another's RequireComponent counts.
                if (go.GetComponents<Component>().Count(x => type.IsInstanceOfType(x)) < listed.Count(t => t == type) || type == typeof(Transform)) go.AddComponent(type);
            }
            built.Add(go);
            specsByObject[go] = spec;
            foreach (JToken child in spec["children"] as JArray ?? new JArray()) BuildObject((JObject)child, go.transform);
            if (spec["active"] != null && !(bool)spec["active"]) go.SetActive(false);
            return go;
        }

        private readonly Dictionary<GameObject, JObject> specsByObject = new Dictionary<GameObject, JObject>();

        private void FillBuilt()
        {
            // Filling can add children (and so more objects to fill): go on until none is left.
            for (int i = 0; i < built.Count; i++)
            {
                GameObject go = built[i];
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (!(c is Transform)) FillFields(c, c.GetType(), go, 0);
                }
            }
        }

        // ---------------------------------------------------------------- fields

        private JToken Given(GameObject owner, Type declaring, FieldInfo field)
        {
            // The object's own spec first, then the global fields.
            if (owner != null && specsByObject.TryGetValue(owner, out JObject spec) && spec["fields"] is JObject local)
            {
                JToken found = Lookup(local, declaring, field);
                if (found != null) return found;
            }
            return data["fields"] is JObject global ? Lookup(global, declaring, field) : null;
        }

        private static JToken Lookup(JObject fields, Type type, FieldInfo field)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                string name = t.IsGenericType ? t.Name.Substring(0, t.Name.IndexOf('`')) : t.Name;
                if (fields[name + "." + field.Name] is JToken v) return v;
                if (t == field.DeclaringType) break;
            }
            return null;
        }

        /// <summary>
        /// Unity leaves an unassigned object-reference field null. Here such a field is filled
        /// instead, with a child named after the field, a component on that child, the asset of
        /// that name, or a placeholder. Plain strings, arrays, lists and [Serializable] classes
        /// come out empty or new, as Unity deserializes them.
        /// </summary>
        private void FillFields(object target, Type type, GameObject owner, int depth)
        {
            foreach (FieldInfo f in Engine.SerializedFields(type).ToList())
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                JToken given = Given(owner, type, f);
                object current = f.GetValue(target);
                if (given != null)
                {
                    f.SetValue(target, Convert(given, f.FieldType, f.Name, owner, current, depth));
                }
                else if (f.DeclaringType.Assembly == typeof(GameObject).Assembly)
                {
                    // The stand-ins' own fields keep the defaults their classes give them.
                }
                else if (current == null || current is Object o && !o)
                {
                    object value = AutoFill(f.FieldType, f.Name, owner, depth);
                    if (value != null) f.SetValue(target, value);
                }
                else if (current is IList items && !(current is UnityEventBase) && depth < MaxDepth)
                {
                    // Arrays made with a length in code ("new Image[3]") get their empty slots filled.
                    Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments().FirstOrDefault();
                    for (int i = 0; element != null && i < items.Count; i++)
                    {
                        if (items[i] == null || items[i] is Object io && !io) items[i] = AutoFill(element, $"{f.Name}[{i}]", owner, depth + 1);
                    }
                }
                else if (!(current is Object) && IsPlainSerializable(f.FieldType) && depth < MaxDepth)
                {
                    FillFields(current, f.FieldType, owner, depth + 1);
                    if (f.FieldType.IsValueType) f.SetValue(target, current);
                }
            }
        }

        private static bool IsPlainSerializable(Type t) =>
            !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) &&
            !t.IsArray && !typeof(IEnumerable).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>What an empty field gets: a child, a blank placeholder, the asset named after it, an empty list.</summary>
        private object AutoFill(Type type, string fieldName, GameObject owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Asset(fieldName, type);
            if (owner != null && depth < MaxDepth)
            {
                if (type == typeof(GameObject)) return Child(owner, fieldName).gameObject;
                if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner, fieldName);
                Type concrete = Concrete(type);
                if (typeof(Component).IsAssignableFrom(concrete) && !concrete.IsAbstract)
                {
                    // Skipping this case avoids endless nesting: a component whose own type needs
                    // a field of that same type would otherwise make a child, which would make a
                    // grandchild, and so on. The field stays null instead.
                    if (IsAncestorType(owner, concrete)) return null;
                    Transform child = Child(owner, fieldName);
                    return child.gameObject.GetComponent(concrete) ?? child.gameObject.AddComponent(concrete);
                }
            }
            if (typeof(Object).IsAssignableFrom(type)) return Placeholder(fieldName, Concrete(type));
            if (type.IsInterface || type.IsAbstract || type.IsPrimitive || type.IsEnum) return null;
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType)
            {
                object instance = Activator.CreateInstance(type, true);
                if (depth < MaxDepth) FillFields(instance, type, owner, depth + 1);
                return instance;
            }
            return null;
        }

        private static bool IsAncestorType(GameObject owner, Type type)
        {
            for (Transform t = owner.transform; t != null; t = t.parent)
            {
                if (t.GetComponent(type) != null) return true;
            }
            return false;
        }

        /// <summary>The object at a path under root ("a/b"), made empty where it is missing.</summary>
        private Transform Descendant(Transform root, string path)
        {
            Transform current = root;
            foreach (string part in path.Split('/'))
            {
                current = current.Find(part) ?? Child(current.gameObject, part);
            }
            return current;
        }

        private static Transform FindBelow(Transform root, string name)
        {
            var queue = new Queue<Transform>(root.Cast<Transform>());
            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                if (t.name == name) return t;
                foreach (Transform c in t) queue.Enqueue(c);
            }
            return null;
        }

        /// <summary>The child named after a field: one placed earlier (under a "parent") or a new one.</summary>
        private Transform Child(GameObject owner, string name)
        {
            Transform existing = FindBelow(owner.transform, name);
            if (existing != null) return existing;
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(owner.transform, false);
            built.Add(go);
            return go.transform;
        }

        /// <summary>Converts a value given in Scenes.json or an asset file to the field's type.</summary>
        private object Convert(JToken value, Type type, string fieldName, GameObject owner, object current, int depth)
        {
            if (value.Type == JTokenType.Null) return null;
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null) return Convert(value, nullable, fieldName, owner, current, depth);
            if (type.IsEnum) return value.Type == JTokenType.String ? Enum.Parse(type, (string)value) : Enum.ToObject(type, (int)value);
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)) return value.ToObject(type);
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEventBase)(current ?? Activator.CreateInstance(type));
                foreach (JToken listener in value is JArray a ? a : new JArray(value)) AddListener(ev, (string)listener);
                return ev;
            }
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = value.Type == JTokenType.Integer
                    ? Enumerable.Range(0, (int)value).Select(i => AutoFill(element, $"{fieldName}[{i}]", owner, depth + 1)).ToList()
                    : ((JArray)value).Select((v, i) => Convert(v, element, $"{fieldName}[{i}]", owner, null, depth + 1)).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var dict = (IDictionary)Activator.CreateInstance(type, true);
                Type[] args = DictionaryArguments(type);
                foreach (JProperty p in ((JObject)value).Properties())
                {
                    object key = args[0].IsEnum ? Enum.Parse(args[0], p.Name) : System.Convert.ChangeType(p.Name, args[0]);
                    dict[key] = Convert(p.Value, args[1], p.Name, owner, null, depth + 1);
                }
                return dict;
            }
            // An interface-typed value named by a string is the asset of that name (its file gives "$type").
            if (type.IsInterface && value.Type == JTokenType.String) return Asset((string)value, type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value is JObject spec)
                {
                    if ((bool?)spec["prefab"] == true || owner == null)
                    {
                        GameObject prefab = BuildPrefab(spec);
                        return type == typeof(GameObject) ? prefab : (object)prefab.GetComponent(Concrete(type));
                    }
                    // A child: named after the field and carrying its type unless the spec says
                    // otherwise, under the owner or under the descendant that "parent" names.
                    spec = (JObject)spec.DeepClone();
                    spec["name"] ??= fieldName;
                    if (spec["components"] == null && typeof(Component).IsAssignableFrom(type)) spec["components"] = new JArray(Concrete(type).FullName);
                    Transform under = spec["parent"] == null ? owner.transform : Descendant(owner.transform, (string)spec["parent"]);
                    GameObject child = under.Find((string)spec["name"])?.gameObject;
                    if (child == null) child = BuildObject(spec, under);
                    else foreach (JToken c in (JArray)spec["components"] ?? new JArray()) if (child.GetComponent(FindType((string)c)) == null) child.AddComponent(FindType((string)c));
                    return type == typeof(GameObject) ? child : (object)child.GetComponent(Concrete(type));
                }
                string name = (string)value;
                if (typeof(ScriptableObject).IsAssignableFrom(type)) return Asset(name, type);
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    GameObject found = built.Concat(Engine.Objects()).FirstOrDefault(g => g.name == name && (type == typeof(GameObject) || g.GetComponent(type) != null));
                    if (found == null) throw new ArgumentException($"Scenes.json: no object '{name}' with {type.Name} for {fieldName}");
                    return type == typeof(GameObject) ? found : (object)found.GetComponent(type);
                }
                return Placeholder(name, Concrete(type));
            }
            if (value.Type == JTokenType.String && type.GetConstructor(new[] { typeof(string) }) != null)
            {
                return Activator.CreateInstance(type, (string)value);
            }
            object instance = current ?? Activator.CreateInstance(type, true);
            Populate(instance, (JObject)value, owner, depth + 1);
            return instance;
        }

        private static Type[] DictionaryArguments(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return t.GetGenericArguments();
            }
            throw new ArgumentException("Not a dictionary: " + type);
        }

        /// <summary>Sets the fields that the JSON names; the rest are filled as empty fields are.</summary>
        private void Populate(object target, JObject values, GameObject owner, int depth)
        {
            List<FieldInfo> fields = Engine.SerializedFields(target.GetType()).ToList();
            foreach (JProperty p in values.Properties())
            {
                FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name)
                    ?? throw new ArgumentException($"{target.GetType().Name} has no serialized field '{p.Name}'");
                f.SetValue(target, Convert(p.Value, f.FieldType, f.Name, owner, f.GetValue(target), depth));
            }
            foreach (FieldInfo f in fields.Where(x => values[x.Name] == null && !typeof(Delegate).IsAssignableFrom(x.FieldType)))
            {
                object current = f.GetValue(target);
                bool empty = current == null || current is Object o && !o;
                // Inside assets only plain things are made: assets they point at must be named.
                if (empty && (owner != null || !typeof(ScriptableObject).IsAssignableFrom(f.FieldType)))
                {
                    object made = AutoFill(f.FieldType, owner == null ? $"{(target as Object)?.name}.{f.Name}" : f.Name, owner, depth);
                    if (made != null) f.SetValue(target, made);
                }
            }
        }

        /// <summary>"Type.Method", or "Type.Method(ARG)" with a constant int, float, bool or string argument.</summary>
        private void AddListener(UnityEventBase ev, string listener)
        {
            object argument = null;
            int open = listener.IndexOf('(');
            if (open > 0 && listener.EndsWith(")"))
            {
                string text = listener.Substring(open + 1, listener.Length - open - 2);
                argument = int.TryParse(text, out int i) ? i : float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f
                    : bool.TryParse(text, out bool b) ? b : (object)text;
                listener = listener.Substring(0, open);
            }
            int dot = listener.LastIndexOf('.');
            string owner = listener.Substring(0, dot);
            // "objectName.Method" (no type of that name): a call on the GameObject itself, e.g. a toggle's SetActive of a panel.
            GameObject named = FindTypeOrNull(owner) == null ? built.Concat(Engine.Objects()).FirstOrDefault(g => g.name == owner) : null;
            Type type = named != null ? null : FindType(owner);
            // In Unity, a persistent listener keeps the exact object chosen for it. Here the
            // target is the first component of the named type found among the objects built so
            // far, followed by Engine.Objects(). So if two objects carry that type, the earlier
            // one always receives the call.
            Object target = named ?? (Object)built.Concat(Engine.Objects()).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null)
                ?? throw new ArgumentException("Scenes.json: no " + type.Name + " for the listener " + listener);
            ev.m_PersistentCalls.Add(new PersistentCall { target = target, methodName = listener.Substring(dot + 1), argument = argument });
        }

        // ---------------------------------------------------------------- assets

        /// <summary>One instance per name for the whole run, from Data/&lt;name&gt;.json when that file exists.</summary>
        public Object Asset(string name, Type type)
        {
            if (assets.TryGetValue(name, out Object existing)) return existing;
            string file = Path.Combine(dataFolder, name + ".json");
            JObject values = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            if (values["$type"] != null)
            {
                type = FindType((string)values["$type"]);
                values.Remove("$type");
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = (ScriptableObject)Activator.CreateInstance(type, true);
                asset.name = name;
                assets[name] = asset;
                Populate(asset, values, null, 0);
                (asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                Engine.SendMessage(asset, "Awake");
                Engine.SendMessage(asset, "OnEnable");
                return asset;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                JToken spec = data["prefabs"]?[name] ?? throw new ArgumentException("No prefab named " + name);
                GameObject prefab = BuildPrefab((JObject)spec);
                assets[name] = prefab;
                return type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
            }
            return Placeholder(name, type);
        }

        /// <summary>Blank art and sound: a white 100×100 sprite or texture (a render target too), a second of silence, an empty object; a text asset is Data/&lt;name&gt;.txt.</summary>
        private Object Placeholder(string name, Type type)
        {
            string key = type.Name + ":" + name;
            if (assets.TryGetValue(key, out Object existing)) return existing;
            Object made;
            // Unity would load the real image. This stub makes a white 100×100 texture at 100
            // pixels per unit, so the sprite is one world unit across with its pivot at the
            // center.
            if (type == typeof(Sprite))
            {
                var texture = new Texture2D(100, 100) { name = name };
                made = Sprite.Create(texture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f);
            }
            else if (type == typeof(Texture2D))
            {
                made = new Texture2D(100, 100);
            }
            else if (type == typeof(RenderTexture))
            {
                made = new RenderTexture(100, 100, 24);
            }
            else if (type == typeof(AudioClip))
            {
                // This is one second of silence: 44100 samples on one channel at 44100 Hz, unlike
                // the recorded sound Unity would load.
                made = AudioClip.Create(name, 44100, 1, 44100, false);
            }
            else if (type == typeof(TextAsset))
            {
                string file = Path.Combine(dataFolder, name + ".txt");
                made = new TextAsset(File.Exists(file) ? File.ReadAllText(file) : "");
            }
            else if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            else
            {
                made = (Object)Activator.CreateInstance(type, true);
            }
            made.name = name;
            assets[key] = made;
            return made;
        }
    }
}
