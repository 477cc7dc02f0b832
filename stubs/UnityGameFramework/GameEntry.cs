// Working replacement of UnityGameFramework's GameEntry, Log, VarInt and Unity extensions
// (SetLayerRecursively; GetOrAddComponent in the global namespace): written from the callers, not
// from the framework's sources.
using System;
using System.Collections.Generic;
using GameFramework;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Every framework component (each registers itself in GameFrameworkComponent.Awake).
    /// </summary>
    public static partial class GameEntry
    {
        private static readonly List<GameFrameworkComponent> s_Components = new List<GameFrameworkComponent>();

        public static T GetComponent<T>() where T : GameFrameworkComponent
        {
            return (T)GetComponent(typeof(T));
        }

        public static GameFrameworkComponent GetComponent(Type type)
        {
            foreach (GameFrameworkComponent component in s_Components)
            {
                if (component != null && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }

            return null;
        }

        public static void RegisterComponent(GameFrameworkComponent gameFrameworkComponent)
        {
            if (gameFrameworkComponent == null)
            {
                Log.Error("Game Framework component is invalid.");
                return;
            }

            // Components of a destroyed world (Engine.Reset) leave the list.
            s_Components.RemoveAll(c => c == null);
            foreach (GameFrameworkComponent component in s_Components)
            {
                if (component.GetType() == gameFrameworkComponent.GetType())
                {
                    Log.Error("Game Framework component type '{0}' is already exist.", gameFrameworkComponent.GetType().FullName);
                    return;
                }
            }

            s_Components.Add(gameFrameworkComponent);
        }
    }

    /// <summary>
    /// Framework log, written through Debug.Log.
    /// </summary>
    public static partial class Log
    {
        public static void Info(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Utility.Text.Format(format, args));
        }

        public static void Warning(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Utility.Text.Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Utility.Text.Format(format, args));
        }
    }

    public sealed partial class VarInt : Variable<int>
    {
    }

    public static partial class UnityExtension
    {
        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetLayerRecursively(layer);
            }
        }
    }
}

/// <summary>
/// The framework's GetOrAddComponent, in the global namespace so that every file finds it, with or
/// without a using of UnityGameFramework.Runtime (ADNetwork has none).
/// </summary>
public static partial class UnityGameFrameworkExtension
{
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }

        return component;
    }
}
