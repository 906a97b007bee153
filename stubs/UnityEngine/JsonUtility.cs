// Stand-in for the Unity engine: JsonUtility, Unity's serialization rules handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            Culture = CultureInfo.InvariantCulture,
            Converters = { new ObjectReference() },
        });

        public static string ToJson(object obj) => ToJson(obj, false);

        [ThreadStatic] static bool writing;

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            writing = true;
            try
            {
                using (JsonTextWriter w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                    serializer.Serialize(w, obj);
            }
            finally { writing = false; }
            return sw.ToString();
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonTextReader r = new JsonTextReader(new StringReader(json)))
                serializer.Populate(r, objectToOverwrite);
        }

        // Unity's rules: instance fields that are public or [SerializeField], not [NonSerialized], not readonly,
        // base class fields first, no properties; a field's type must be a primitive, string, enum (written as a number),
        // an engine struct (Vector3, Color...), a [Serializable] class or struct, or an array or List<T> of those.
        // References to engine objects are written as their instance ID, as Unity does. Nulls are written as "", [] or a new object; lists and arrays are replaced on read.
        class UnityRules : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms)
            {
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && (t.IsValueType || t.Assembly != typeof(Object).Assembly); t = t.BaseType)
                    chain.Insert(0, t);
                List<JsonProperty> props = new List<JsonProperty>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), false)
                            || f.IsInitOnly || !fits(f.FieldType, true)) continue;
                        JsonProperty p = CreateProperty(f, ms);
                        p.Readable = p.Writable = true;
                        p.Ignored = false;
                        p.ValueProvider = new Filled(f);
                        if (f.FieldType.IsArray || f.FieldType.IsGenericType) p.ObjectCreationHandling = ObjectCreationHandling.Replace;
                        props.Add(p);
                    }
                return props;
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                JsonObjectContract c = base.CreateObjectContract(t);
                if (!t.IsValueType) { c.DefaultCreator = () => make(t); c.DefaultCreatorNonPublic = false; }
                return c;
            }

            static bool fits(Type t, bool outer)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (typeof(Object).IsAssignableFrom(t)) return true;
                if (t.IsArray) return outer && t.GetArrayRank() == 1 && fits(t.GetElementType(), false);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return outer && fits(t.GetGenericArguments()[0], false);
                if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface) return false;
                return (t.IsValueType && t.Assembly == typeof(Object).Assembly) || t.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        // Unity never writes null: a missing string, array, list or object is written empty (the field itself stays null).
        class Filled : IValueProvider
        {
            readonly FieldInfo f;
            public Filled(FieldInfo f) { this.f = f; }
            public void SetValue(object target, object value) { f.SetValue(target, value); }
            public object GetValue(object target)
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                return v != null || !writing ? v : (t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : make(t));
            }
        }

        // An engine object as {"instanceID": id}; read back as the live object with that ID (null if gone).
        class ObjectReference : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s)
            {
                w.WriteStartObject();
                w.WritePropertyName("instanceID");
                w.WriteValue((Object)v != null ? ((Object)v).GetInstanceID() : 0);
                w.WriteEndObject();
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                int id = 0;
                if (r.TokenType == JsonToken.Null) return null;
                while (r.Read() && r.TokenType != JsonToken.EndObject)
                    if (r.TokenType == JsonToken.PropertyName && (string)r.Value == "instanceID") id = r.ReadAsInt32() ?? 0;
                return id == 0 ? null : Object.findById(id);
            }
        }

        // Parameterless constructor (public or not), else an object with no constructor run, as Unity does.
        static object make(Type t)
        {
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
