/*
 * Shows an effect entity, attaching it to a parent when EffectData.ParentId is non-zero, by node
 * name if one is given, and hides it after DurationTime seconds, invoking the completion callback
 * first.
 */
using UnityEngine;

namespace DalviRia
{
    public class Effect : EntityBase
    {
        protected float timer;
        protected EffectData effectData;

        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            effectData = userData as EffectData;
            if(effectData.ParentId != 0)
            {
                if(string.IsNullOrEmpty(effectData.ParentName))
                {
                    GameEntry.Entity.AttachEntity(Id, effectData.ParentId);
                }
                else
                {
                    GameEntry.Entity.AttachEntity(Id, effectData.ParentId, effectData.ParentName);
                }
            }
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if(effectData == null)
            {
                return;
            }
            // A DurationTime of 0 disables the timer, so the effect stays until hidden elsewhere;
            // with 1.5 it is hidden on the first frame the summed Time.deltaTime reaches 1.5.
            if(effectData.DurationTime != 0)
            {
                timer += Time.deltaTime;
                if (timer >= effectData.DurationTime)
                {
                    timer = 0;
                    effectData.CompleteCallBack?.Invoke();
                    GameEntry.Entity.HideEntity(Entity);
                }
            }
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            // Reset so a pooled effect starts its countdown from zero next time.
            timer = 0;
        }

        public override void OnAttachTo(UnityGameFramework.Runtime.EntityLogic parentEntity, Transform parentTransform, object userData)
        {
            base.OnAttachTo(parentEntity, parentTransform, userData);
            CachedTransform.localPosition = Vector3.zero;
            // The callback receives the transform after it has been zeroed on the parent.
            effectData.AttachToCallBack?.Invoke(CachedTransform);
        }
    }
}
