// Stand-in of Unity's JsonUtility and Resources. JsonUtility.FromJson reads a JSON object into the public and [SerializeField] instance fields
// (numbers, bools, strings, enums as numbers, arrays, List<T> and nested objects), through System.Text.Json.
// Resources.GetBuiltinResource answers a blank asset named as asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            using (JsonDocument d = JsonDocument.Parse(json))
            {
                return (T)Read(d.RootElement, typeof(T));
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : "";
            }
            if (t == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True;
            }
            if (t.IsEnum)
            {
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(double.Parse(e.GetRawText(), CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind == JsonValueKind.Array)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (JsonElement x in e.EnumerateArray())
                {
                    list.Add(Read(x, et));
                }
                if (!t.IsArray)
                {
                    return list;
                }
                Array a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            object o = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Fields(t))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v) && v.ValueKind != JsonValueKind.Null)
                {
                    f.SetValue(o, Read(v, f.FieldType));
                }
            }
            return o;
        }
    }

    public static partial class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            T r = (T)Activator.CreateInstance(typeof(T), true);
            r.name = path;
            return r;
        }
    }
}
