// Working replacement of GameFramework's base pieces (Utility, Version, GameFrameworkException,
// GameFrameworkSegment, ReferencePool, GameFrameworkEntry): written from the callers, not from the
// framework's sources.
using System;
using System.Text;
using GameFramework.ObjectPool;

namespace GameFramework
{
    public partial class GameFrameworkException : Exception
    {
        public GameFrameworkException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A piece of a source (a row of a table text): Source, Offset, Length.
    /// </summary>
    public partial struct GameFrameworkSegment<T> where T : class
    {
        private readonly T m_Source;
        private readonly int m_Offset;
        private readonly int m_Length;

        public GameFrameworkSegment(T source, int offset, int length)
        {
            if (source == null || offset < 0 || length < 0)
            {
                throw new GameFrameworkException("Segment is invalid.");
            }

            m_Source = source;
            m_Offset = offset;
            m_Length = length;
        }

        public T Source
        {
            get
            {
                return m_Source;
            }
        }

        public int Offset
        {
            get
            {
                return m_Offset;
            }
        }

        public int Length
        {
            get
            {
                return m_Length;
            }
        }
    }

    public static partial class Utility
    {
        public static partial class Text
        {
            public static string Format(string format, params object[] args)
            {
                if (format == null)
                {
                    throw new GameFrameworkException("Format is invalid.");
                }

                return args == null || args.Length == 0 ? format : string.Format(format, args);
            }
        }

        /// <summary>
        /// JSON over LitJson.
        /// </summary>
        public static partial class Json
        {
            public static string ToJson(object obj)
            {
                return LitJson.JsonMapper.ToJson(obj);
            }

            public static T ToObject<T>(string json)
            {
                return LitJson.JsonMapper.ToObject<T>(json);
            }
        }

        public static partial class Converter
        {
            public static string GetString(byte[] value)
            {
                if (value == null)
                {
                    throw new GameFrameworkException("Value is invalid.");
                }

                return Encoding.UTF8.GetString(value);
            }
        }
    }

    public static partial class Version
    {
        public static string GameVersion
        {
            get
            {
                return "1.0";
            }
        }
    }

    /// <summary>
    /// Nothing is released into the pool, so an Acquire makes a new object.
    /// </summary>
    public static partial class ReferencePool
    {
        public static T Acquire<T>() where T : class, IReference, new()
        {
            return new T();
        }
    }

    /// <summary>
    /// The framework's modules, as far as the code asks for them (the object pool manager).
    /// </summary>
    public static partial class GameFrameworkEntry
    {
        private static readonly ObjectPoolManager s_ObjectPoolManager = new ObjectPoolManager();

        public static T GetModule<T>() where T : class
        {
            T module = s_ObjectPoolManager as T;
            if (module == null)
            {
                throw new GameFrameworkException(Utility.Text.Format("Can not find module '{0}'.", typeof(T).FullName));
            }

            return module;
        }
    }
}
