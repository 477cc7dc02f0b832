/*
 * EntityData is the payload passed to ShowEntity and handed back to the entity's OnShow; it keeps
 * position, rotation and scale in two small serializable structs of plain floats, which the
 * properties convert to and from Unity types on each get or set. Fill copies components in, and V3
 * and Q build a new value on each read.
 */
using System;
using UnityEngine;
namespace DalviRia
{

    [Serializable]
    public struct Vector3Serializer
    {
        public float x;
        public float y;
        public float z;

        public Vector3 V3
        {
            get
            {
                return new Vector3(x, y, z);
            }
        }

        public void Fill(Vector3 v3)
        {
            this.x = v3.x;
            this.y = v3.y;
            this.z = v3.z;
        }
    }

    [Serializable]
    public struct QuaternionSerializer
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion Q
        {
            get
            {
                return new Quaternion(x,y,z,w);
            }
        }

        public void Fill(Quaternion q)
        {
            this.x = q.x;
            this.y = q.y;
            this.z = q.z;
            this.w = q.w;
        }
    }
    /// <summary>
    /// Fields left unset stay zero: Position is the origin, Scale is (0,0,0) and Rotation is the
    /// all-zero quaternion, not identity.
    /// </summary>
    [Serializable]
    public abstract class EntityData
    {
        private int m_Id;
        private int m_TypeId;
        private Vector3Serializer m_Position;
        private QuaternionSerializer m_Rotation;
        private Vector3Serializer m_Scale;
        private bool isMap;
        private string name = "";

        public EntityData(int entityId)
        {
            m_Id = entityId;
        }
        /// <summary>
        /// The only constructor that sets TypeId; otherwise it is 0.
        /// </summary>
        public EntityData(int entityId,int typeId)
        {
            m_Id = entityId;
            m_TypeId = typeId;
        }

        public int Id
        {
            get
            {
                return m_Id;
            }
        }

        public int TypeId
        {
            get
            {
                return m_TypeId;
            }
        }

        /// <summary>
        /// Returns a copy, so changing the returned vector does not change the data; assign the
        /// property instead.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return m_Position.V3;
            }
            set
            {
                m_Position.Fill(value);
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return m_Rotation.Q;
            }
            set
            {
                m_Rotation.Fill(value);
            }
        }

        public Vector3 Scale
        {
            get
            {
                return m_Scale.V3;
            }
            set
            {
                m_Scale.Fill(value      );
            }
        }

        /// <summary>
        /// Lets the id change after construction, which changes the id CreateEntity shows the
        /// entity under.
        /// </summary>
        public void SetId(int id)
        {
            this.m_Id = id;
        }

        public bool IsMap
        {
            get { return isMap; }
            set { isMap = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool IsRole { get; set; }

        public bool IsEnemy { get; set; }
    }
}
