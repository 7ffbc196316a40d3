// Stand-in for UnityEngine.JsonUtility (Unity engine), through Newtonsoft.Json: public and
// [SerializeField] fields only, no properties.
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
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        /// <summary>
        /// Newtonsoft also writes top-level arrays, dictionaries and primitives, which Unity's
        /// JsonUtility does not support.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        /// <summary>Serialized fields as Unity picks them; objects of the scene (GameObject, Component) are left out.</summary>
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    members.AddRange(t.GetFields(flags).Where(Serialization.IsSerialized));
                    // Unity writes no properties, but here properties marked JsonProperty are also
                    // written, such as the name of Object.
                    members.AddRange(t.GetProperties(flags).Where(p => p.IsDefined(typeof(JsonPropertyAttribute))));
                }
                return members.Where(m => members.FindIndex(o => o.Name == m.Name) == members.IndexOf(m)).ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = typeof(GameObject).IsAssignableFrom(property.PropertyType) || typeof(Component).IsAssignableFrom(property.PropertyType);
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(Type.EmptyTypes) == null)
                {
                    contract.OverrideCreator = args => Serialization.NewInstance(objectType);
                    contract.CreatorParameters.Clear();
                }
                return contract;
            }
        }
    }
}
