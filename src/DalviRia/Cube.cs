/*
 * Attaches itself on show to the parent entity and named child node given by CubeData, then zeroes
 * local rotation and position and sets unit scale so it sits exactly on that node.
 */
using UnityEngine;

namespace DalviRia
{
    public class Cube : EntityBase
    {
        private CubeData cubeData;
        private MeshRenderer meshRenderer;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            meshRenderer = GetComponent<MeshRenderer>();
        }
        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            cubeData = userData as CubeData;
            GameEntry.Entity.AttachEntity(Entity.Id, cubeData.ParentId, cubeData.ParentName);
        }

        public override void OnAttachTo(UnityGameFramework.Runtime.EntityLogic parentEntity, Transform parentTransform, object userData)
        {
            base.OnAttachTo(parentEntity, parentTransform, userData);
            CachedTransform.localEulerAngles = Vector3.zero;
            CachedTransform.localPosition = Vector3.zero;
            CachedTransform.localScale = Vector3.one;
        }

        public void SetRenderQueue(int value)
        {
            // Reading .material gives this renderer its own material instance, so the render queue
            // changes only this cube.
            meshRenderer.material.renderQueue = value;
        }
    }
}
