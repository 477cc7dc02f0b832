// Stand-in of Unity's JsonUtility and Resources. JsonUtility.FromJson reads a JSON object into the fields Unity would serialize
// (numbers and strings: the game reads only Privacy and HightestScore), through System.Text.Json.
// Resources.GetBuiltinResource answers a blank asset named as asked.
using System;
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

        private static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : "";
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(double.Parse(e.GetRawText(), CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            object o = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Cloner.SerializedFields(t, false))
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
