// Working replacement of GameFramework's object pools (IObjectPoolManager, IObjectPool<T>,
// ObjectBase): written from the callers, not from the framework's sources. Single-spawn pools only.
using System;
using System.Collections.Generic;

namespace GameFramework.ObjectPool
{
    /// <summary>
    /// A pooled object, found by its name.
    /// </summary>
    public abstract partial class ObjectBase : IReference
    {
        private string m_Name;

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// The target is only checked for null here and is not kept, unlike GameFramework's
        /// ObjectBase, which stores it as the object's Target.
        /// </summary>
        protected void Initialize(string name, object target)
        {
            if (target == null)
            {
                throw new GameFrameworkException("Target is invalid.");
            }

            m_Name = name ?? string.Empty;
        }

        public virtual void Clear()
        {
            m_Name = null;
        }

        public virtual void OnSpawn()
        {
        }

        public virtual void OnUnspawn()
        {
        }

        public abstract void Release(bool isShutdown);
    }

    public partial interface IObjectPool<T> where T : ObjectBase
    {
        void Register(T obj, bool spawned);

        T Spawn(string name);

        void Unspawn(T obj);
    }

    public partial interface IObjectPoolManager
    {
        IObjectPool<T> CreateSingleSpawnObjectPool<T>() where T : ObjectBase;
    }

    internal sealed partial class ObjectPoolManager : IObjectPoolManager
    {
        public IObjectPool<T> CreateSingleSpawnObjectPool<T>() where T : ObjectBase
        {
            return new ObjectPool<T>();
        }

        /// <summary>
        /// GameFramework's pools release unused objects once they pass the pool's capacity or
        /// expiry time; this pool never calls Release and keeps every registered object.
        /// </summary>
        private sealed class ObjectPool<T> : IObjectPool<T> where T : ObjectBase
        {
            private readonly List<T> m_Objects = new List<T>();
            private readonly HashSet<T> m_Spawned = new HashSet<T>();

            public void Register(T obj, bool spawned)
            {
                if (obj == null)
                {
                    throw new GameFrameworkException("Object is invalid.");
                }

                m_Objects.Add(obj);
                if (spawned)
                {
                    m_Spawned.Add(obj);
                    obj.OnSpawn();
                }
            }

            public T Spawn(string name)
            {
                foreach (T obj in m_Objects)
                {
                    if (obj.Name == (name ?? string.Empty) && !m_Spawned.Contains(obj))
                    {
                        m_Spawned.Add(obj);
                        obj.OnSpawn();
                        return obj;
                    }
                }

                return null;
            }

            public void Unspawn(T obj)
            {
                if (!m_Spawned.Remove(obj))
                {
                    throw new GameFrameworkException(Utility.Text.Format("Can not find target in object pool '{0}'.", typeof(T).FullName));
                }

                obj.OnUnspawn();
            }
        }
    }
}
