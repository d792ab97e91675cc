// Stand-in for UnityEngine.JsonUtility: Unity's field rules, handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, _settings);
        }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, _settings); }

        /// <summary>Public and [SerializeField] fields of serializable types; no properties, no dictionaries.</summary>
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var fields = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)));
                }
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new DefaultWhenNull(p.ValueProvider, p.PropertyType);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }

            private static bool Serializable(Type t)
            {
                if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
                return Element(t);
            }

            private static bool Element(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (t == typeof(object) || t == typeof(DateTime)) return false;
                return !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
            }
        }

        /// <summary>Unity writes a null string, list or nested object as an empty one.</summary>
        private sealed class DefaultWhenNull : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            public DefaultWhenNull(IValueProvider inner, Type type)
            {
                _inner = inner;
                _type = type;
            }

            public void SetValue(object target, object value) { _inner.SetValue(target, value); }

            public object GetValue(object target)
            {
                object v = _inner.GetValue(target);
                if (v != null || _type.IsValueType) return v;
                if (_type == typeof(string)) return "";
                if (_type.IsArray) return Array.CreateInstance(_type.GetElementType(), 0);
                return Activator.CreateInstance(_type, true);
            }
        }
    }
}
