// Stand-in for the game engine (UnityEngine): serialized fields, deep copies for Instantiate, and JsonUtility.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// JsonUtility here writes and reads JSON with System.Text.Json and with reflection over each
    /// type's fields, cached per type.
    /// </summary>
    internal static class Serial
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Type[] core =
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(object), typeof(ValueType)
        };
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, FieldInfo[]> allFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, bool> hasRefs = new ConcurrentDictionary<Type, bool>();

        // Instance fields below the engine's core classes, base class fields first.
        internal static FieldInfo[] Fields(Type t) => fields.GetOrAdd(t, k =>
        {
            var list = new List<FieldInfo>();
            for (var x = k; x != null && !core.Contains(x); x = x.BaseType) list.InsertRange(0, x.GetFields(Declared));
            return list.ToArray();
        });

        static FieldInfo[] AllFields(Type t) => allFields.GetOrAdd(t, k =>
        {
            var list = new List<FieldInfo>();
            for (var x = k; x != null && x != typeof(object) && x != typeof(ValueType); x = x.BaseType) list.AddRange(x.GetFields(Declared));
            return list.ToArray();
        });

        static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return t.Assembly == typeof(Engine).Assembly && !t.IsAbstract && !t.IsInterface
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(YieldInstruction).IsAssignableFrom(t)
                && (t.IsSerializable || IsEngine(t));
        }

        static bool IsElement(Type e) => !e.IsArray && !IsList(e) && IsSerializable(e);

        // Serialized list, array and [Serializable] class fields get an empty value instead of null.
        internal static void FillEmpty(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (IsEngine(f.DeclaringType) || !IsSerialized(f) || f.GetValue(o) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (IsList(t)) v = Activator.CreateInstance(t);
                else if (t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    v = Activator.CreateInstance(t, true);
                    FillEmpty(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        // Component fields for a clone: all of an engine type's fields, the serialized ones of a script.
        internal static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
                if (IsEngine(f.DeclaringType) ? !f.IsNotSerialized : IsSerialized(f))
                    f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object CopyInto(object dst, object src, FieldInfo[] fs, Dictionary<object, object> map)
        {
            foreach (var f in fs) f.SetValue(dst, Copy(f.GetValue(src), map));
            return dst;
        }

        static bool HasReferences(Type t) => hasRefs.GetOrAdd(t, k => AllFields(k).Any(f =>
            !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string)
            && (!f.FieldType.IsValueType || f.FieldType != k && HasReferences(f.FieldType))));

        // Objects inside the clone map to their clones, other engine objects stay shared, data is deep-copied.
        internal static object Copy(object v, Dictionary<object, object> map, bool asset = false)
        {
            if (v == null) return null;
            if (v is Object o && !asset) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is MemberInfo) return v;
            if (t.IsValueType) return HasReferences(t) ? CopyInto(RuntimeHelpers.GetUninitializedObject(t), v, AllFields(t), map) : v;
            if (map.TryGetValue(v, out var done)) return done;
            switch (v)
            {
                case Delegate d:
                    return map[v] = Rebind(d, map);
                case Array a when a.Rank == 1:
                {
                    var n = Array.CreateInstance(t.GetElementType(), a.Length);
                    map[v] = n;
                    for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
                    return n;
                }
                case IList l when IsList(t):
                {
                    var n = (IList)Activator.CreateInstance(t);
                    map[v] = n;
                    foreach (var x in l) n.Add(Copy(x, map));
                    return n;
                }
                case IDictionary dict when t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>):
                {
                    var n = (IDictionary)Activator.CreateInstance(t);
                    map[v] = n;
                    foreach (DictionaryEntry e in dict) n[Copy(e.Key, map)] = Copy(e.Value, map);
                    return n;
                }
            }
            if (asset || t.Assembly == typeof(Engine).Assembly && (t.IsSerializable || IsEngine(t)))
            {
                var n = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                return CopyInto(n, v, AllFields(t), map);
            }
            return v;
        }

        // Listeners on objects of the clone are bound to their clones.
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var p in d.GetInvocationList())
            {
                object target = p.Target, nt = target;
                if (target is Object o) nt = map.TryGetValue(o, out var m) ? m : o;
                else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)
                    && AllFields(target.GetType()).Any(f => f.GetValue(target) is Object x && map.ContainsKey(x)))
                    nt = CopyInto(RuntimeHelpers.GetUninitializedObject(target.GetType()), target, AllFields(target.GetType()), map);
                result = Delegate.Combine(result, ReferenceEquals(nt, target) ? p : Delegate.CreateDelegate(d.GetType(), nt, p.Method));
            }
            return result;
        }

        // JSON as the engine writes it: serialized fields, enums as numbers, objects as instance ids.
        internal static void Write(Utf8JsonWriter w, Type type, object v, int depth)
        {
            if (v == null)
            {
                if (type == typeof(string)) w.WriteStringValue("");
                else if (type.IsArray || IsList(type))
                {
                    w.WriteStartArray();
                    w.WriteEndArray();
                }
                else if (typeof(Object).IsAssignableFrom(type)) WriteId(w, 0);
                else
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                }
                return;
            }
            switch (v)
            {
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); return;
                case float f: if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteStringValue(f.ToString()); return;
                case double d: if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteStringValue(d.ToString()); return;
                case ulong u: w.WriteNumberValue(u); return;
                case Object o when depth > 0: WriteId(w, o.GetInstanceID()); return;
                case IList l:
                    var et = l is Array ? v.GetType().GetElementType() : v.GetType().GetGenericArguments()[0];
                    w.WriteStartArray();
                    foreach (var x in l) Write(w, et, x, depth + 1);
                    w.WriteEndArray();
                    return;
            }
            if (v.GetType().IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
                return;
            }
            w.WriteStartObject();
            if (depth < 10)
                foreach (var f in Fields(v.GetType()).Where(IsSerialized))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.FieldType, f.GetValue(v), depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteId(Utf8JsonWriter w, int id)
        {
            w.WriteStartObject();
            w.WriteNumber("instanceID", id);
            w.WriteEndObject();
        }

        internal static void ReadInto(object target, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Fields(target.GetType()).Where(IsSerialized))
                if (e.TryGetProperty(f.Name, out var p))
                    f.SetValue(target, Read(f.FieldType, p, f.GetValue(target)));
        }

        static object Read(Type t, JsonElement e, object existing)
        {
            try
            {
                var k = e.ValueKind;
                if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Null ? existing : e.GetRawText();
                if (t == typeof(bool)) return k == JsonValueKind.True || k == JsonValueKind.Number && e.GetDouble() != 0;
                if (t.IsEnum) return k == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
                if (t.IsPrimitive)
                {
                    if (t == typeof(long)) return e.GetInt64();
                    if (t == typeof(ulong)) return e.GetUInt64();
                    var d = k == JsonValueKind.String ? double.Parse(e.GetString(), System.Globalization.CultureInfo.InvariantCulture) : e.GetDouble();
                    return t == typeof(float) || t == typeof(double) ? Convert.ChangeType(d, t) : Convert.ChangeType(Math.Round(d), t);
                }
                if (typeof(Object).IsAssignableFrom(t)) return existing;
                if (t.IsArray || IsList(t))
                {
                    if (k != JsonValueKind.Array) return existing;
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var items = e.EnumerateArray().Select(x => Read(et, x, null)).ToArray();
                    IList result = t.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < items.Length; i++)
                        if (t.IsArray) result[i] = items[i];
                        else result.Add(items[i]);
                    return result;
                }
                if (k != JsonValueKind.Object) return existing;
                var o = existing ?? Activator.CreateInstance(t, true);
                ReadInto(o, e);
                return o;
            }
            catch (Exception)
            {
                return existing;
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Serial.Write(w, obj.GetType(), obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Unity's FromJson throws for MonoBehaviour and ScriptableObject types, while this
            // stub creates the instance with Activator.CreateInstance and fills it.
            object o = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, o);
            return (T)o;
        }

        /// <summary>
        /// This is internal in the stub, while Unity's JsonUtility.FromJsonOverwrite is public.
        /// </summary>
        internal static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json)) Serial.ReadInto(objectToOverwrite, doc.RootElement);
        }
    }
}
