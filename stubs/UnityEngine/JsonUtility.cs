// Stand-in for UnityEngine.JsonUtility (Unity engine), handing the work to Newtonsoft.Json with Unity's
// rules: public and [SerializeField] fields of [Serializable] types, no properties, no dictionaries, no
// object references; a null list writes as [], a null string as "" and a null nested object as an empty one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        /// <summary>
        /// Pretty printing uses Newtonsoft's default indentation of two spaces, while Unity's
        /// JsonUtility indents by four.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object target = typeof(Object).IsAssignableFrom(type) ? throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'")
                : Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(json, target, Settings);
            FillNulls(target, 0);
            return target;
        }

        /// <summary>As Unity reads them, nested [Serializable] objects and lists are never null.</summary>
        private static void FillNulls(object target, int depth)
        {
            if (target == null || depth > 10) return;
            foreach (FieldInfo f in Engine.SerializedFields(target.GetType()).Where(f => IsSerializable(f.FieldType)))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value == null && !t.IsValueType && t != typeof(string))
                {
                    value = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true);
                    f.SetValue(target, value);
                }
                if (value is System.Collections.IList list)
                {
                    foreach (object item in list) if (item != null && !item.GetType().IsPrimitive && !(item is string)) FillNulls(item, depth + 1);
                }
                else if (!t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsValueType)
                {
                    FillNulls(value, depth + 1);
                }
            }
        }

        /// <summary>Whether Unity's serializer writes a field of this type.</summary>
        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !t.GetElementType().IsArray;
            // A list of lists or of arrays counts as serializable here because only the element
            // type is checked, and so does an array of lists at the line above, unlike Unity,
            // whose serializer skips such nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Engine.SerializedFields(objectType).Where(f => IsSerializable(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new DefaultForNull(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // Types of the project and the stand-ins are written field by field, never as lists or
                // through converters of their own.
                if (!objectType.IsPrimitive && objectType != typeof(string) && !objectType.IsArray && !objectType.IsEnum &&
                    !(objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>)) &&
                    objectType.Namespace?.StartsWith("System") != true)
                {
                    return CreateObjectContract(objectType);
                }
                return base.CreateContract(objectType);
            }
        }

        private class DefaultForNull : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            public DefaultForNull(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public void SetValue(object target, object value) => inner.SetValue(target, value);

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null) return value;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                return Activator.CreateInstance(type, true);
            }
        }
    }
}
