/*
 * Settings for an Effect, built by one of three constructors: parented with a lifetime and
 * completion callback, parented with an attach callback, or unparented with a lifetime.
 */
using System;
using UnityEngine;

namespace DalviRia
{
    public class EffectData : EntityData
    {
        private float durationTime;

        private int parentId;

        private string parentName;

        private Action completeCallBack;

        private Action<Transform> attachToCallBack;

        public float DurationTime
        {
            get { return durationTime; }
        }

        public int ParentId { get { return parentId; } }
        public string ParentName { get { return parentName; } }

        public Action CompleteCallBack
        {
            get { return completeCallBack; }
        }

        public Action<Transform> AttachToCallBack
        {
            get {  return attachToCallBack; }
        }
        public EffectData(int entityId,int parentId,string parentName,float durationTime,Action callback = null)
            :base(entityId)
        {
            this.parentId = parentId;
            this.parentName = parentName;
            this.durationTime = durationTime;
            completeCallBack = callback;
        }
        /// <summary>
        /// Leaves durationTime at 0, so Effect never hides this one on its own.
        /// </summary>
        public EffectData(int entityId, int parentId, string parentName,Action<Transform> callback = null)
         : base(entityId)
        {
            this.parentId = parentId;
            this.parentName = parentName;
            attachToCallBack = callback;
        }

        /// <summary>
        /// Leaves parentId at 0, so Effect does not attach it and it stays at the position set from
        /// its data.
        /// </summary>
        public EffectData(int entityId, float durationTime, Action callback = null)
          : base(entityId)
        {
            this.durationTime = durationTime;
            completeCallBack = callback;
        }

    }
}
