/*
 * Combo effect entity: on show it attaches to the parent node given by FeverData, and once
 * attached it is flipped 180 degrees on x, offset slightly from the node, and spun around its
 * local z axis at rotateSpeed degrees per second until hidden.
 */
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// 连击的特效
    /// </summary>
    public class Fever : EntityBase
    {
        //特效节点的旋转速度
        private float rotateSpeed = 50f;
        private FeverData feverData;

        private MeshRenderer meshRenderer;

        /// <summary>
        /// Set only in OnAttachTo and cleared in OnHide, so the effect does not spin before it is
        /// attached or after it is reused.
        /// </summary>
        private bool isStartRotate;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            meshRenderer = GetComponent<MeshRenderer>();
        }
        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            feverData = userData as FeverData;
            GameEntry.Entity.AttachEntity(Entity.Id, feverData.ParentId, feverData.ParentName);
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            isStartRotate = false;
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if(isStartRotate)
            {
                // At 50 degrees per second a full turn takes 7.2 seconds.
                CachedTransform.Rotate(Vector3.forward* rotateSpeed * Time.deltaTime);
            }
        }
        public override void OnAttachTo(UnityGameFramework.Runtime.EntityLogic parentEntity, Transform parentTransform, object userData)
        {
            base.OnAttachTo(parentEntity, parentTransform, userData);
            CachedTransform.localEulerAngles = new Vector3(180, 0, 0);
            CachedTransform.localPosition = new Vector3(0.05f, 0.02f, 0.4f);
            CachedTransform.localScale = Vector3.one;
            isStartRotate = true;
        }

        public void SetRenderQueue(int value)
        {
            // Uses the renderer's own material instance, so only this effect's draw order changes.
            meshRenderer.material.renderQueue = value;
        }
    }
}
