// Stand-in only: assets read as files under Engine.ContentRoot (views for prefabs, text, blank art), and the placeholder mode that answers lookups on prefab objects with new blank parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static partial class AssetFiles
    {
        private static readonly Dictionary<string, object> s_Cache = new Dictionary<string, object>();
        private static int s_FillDepth;

        public static object Load(string assetPath, Type type = null)
        {
            string key = type == typeof(Sprite) ? assetPath + "#Sprite" : assetPath;
            object asset;
            if (s_Cache.TryGetValue(key, out asset))
            {
                return asset;
            }
            string file = Path.Combine(Engine.ContentRoot, assetPath);
            bool exists = File.Exists(file);
            string name = Path.GetFileNameWithoutExtension(assetPath);
            switch (Path.GetExtension(assetPath).ToLowerInvariant())
            {
                case ".prefab":
                    // A prefab with no file under the content root still gives a new empty object
                    // here, while Unity's asset loading returns null for an asset it cannot find.
                    GameObject root = exists ? ViewFile.Build(file) : new GameObject(name, false, assetPath.Contains("/UI/"));
                    root.m_Placeholder = true;
                    foreach (Component c in root.GetComponentsInChildren<Component>(true))
                    {
                        FillFields(c);
                    }
                    foreach (ISerializationCallbackReceiver r in root.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
                    {
                        r.OnAfterDeserialize();
                    }
                    asset = root;
                    break;
                case ".txt":
                case ".bytes":
                case ".json":
                case ".xml":
                    asset = exists ? new TextAsset(File.ReadAllBytes(file)) { name = name } : null;
                    break;
                case ".png":
                case ".jpg":
                    if (type == typeof(Sprite))
                    {
                        Texture2D texture = (Texture2D)Load(assetPath);
                        asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                    else
                    {
                        // a texture of the file's size
                        Texture2D texture = Texture2D.FromPng(exists ? File.ReadAllBytes(file) : null);
                        texture.name = name;
                        asset = texture;
                    }
                    break;
                case ".mat":
                    asset = new Material((Shader)null) { name = name };
                    break;
                case ".mp3":
                case ".wav":
                case ".ogg":
                    asset = new AudioClip { name = name };
                    break;
                case ".ttf":
                    asset = new Font { name = name };
                    break;
            }
            if (asset != null)
            {
                s_Cache[key] = asset;
            }
            return asset;
        }

        internal static void Clear()
        {
            s_Cache.Clear();
        }

        // a component on a placeholder-mode object: its serialized fields still null get blank parts
        internal static void FillFields(Component c)
        {
            if (s_FillDepth > 3)
            {
                return;
            }
            s_FillDepth++;
            try
            {
                foreach (FieldInfo f in Cloner.SerializedFields(c.GetType(), false))
                {
                    object v = f.GetValue(c);
                    if (v != null && !(v is Object o && o == null))
                    {
                        continue;
                    }
                    Type t = f.FieldType;
                    if (t == typeof(string))
                    {
                        f.SetValue(c, "");
                    }
                    else if (t.IsArray)
                    {
                        f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                    }
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(c, Activator.CreateInstance(t));
                    }
                    else if (t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
                    {
                        // Unity leaves an unassigned serialized GameObject or component reference
                        // null; here it is set to a child named after the field (found or added)
                        // or to that child's component of the field's type.
                        Transform child = c.transform.FindChild(f.Name, false) ?? c.transform.AddBlankChild(f.Name);
                        f.SetValue(c, t == typeof(GameObject) ? child.gameObject : child.gameObject.GetComponentNoPlaceholder(t) ?? child.gameObject.AddComponent(t));
                    }
                }
            }
            finally
            {
                s_FillDepth--;
            }
        }
    }
}
