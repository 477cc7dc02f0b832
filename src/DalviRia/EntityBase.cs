/*
 * Base for the game's entities: OnInit fetches the map's light transform when shadows are on,
 * OnShow stores the EntityData and moves the entity to its Position, and OnUpdate feeds
 * projected-shadow parameters into the subclass's material every other frame. Subclasses set mat
 * and may clear isOnShadow; shadow updates run only while both allow it.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace DalviRia
{
    public abstract class EntityBase : UnityGameFramework.Runtime.EntityLogic
    {
        [SerializeField]
        private EntityData m_EntityData;

        private Transform lightTran;

        protected Material mat;

        /// <summary>
        /// Read in OnInit to decide whether to fetch the light; a subclass that clears it after
        /// base.OnInit only stops the per-frame updates.
        /// </summary>
        protected bool isOnShadow = true;

        public int Id
        {
            get
            {
                return Entity.Id;
            }
        }

        public Material Mat { get { return mat; } }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            if (isOnShadow)
            {
                lightTran = GameEntry.Map.LightTran;
            }
        }

        /// <summary>
        /// 实体显示时调用。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            m_EntityData = userData as EntityData;
            // Missing data, or data of another type, logs an error and skips positioning.
            if (m_EntityData == null)
            {
                UnityGameFramework.Runtime.Log.Error("Entity data is invalid");
                return;
            }
            SetTransform();
        }
        /// <summary>
        /// 轮询实体
        /// </summary>
        /// <param name="elapseSeconds"></param>
        /// <param name="realElapseSeconds"></param>
        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);   
            if(isOnShadow && mat != null )
            {
                // Even frames only, halving the material writes; frames 10 and 12 update, 11 does
                // not.
                if(Time.frameCount % 2 == 0)
                {
                    UpdateShadow();
                }
            }
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
        }

        public override void OnAttached(UnityGameFramework.Runtime.EntityLogic childEntity, Transform parentTransform, object userData)
        {
            base.OnAttached(childEntity, parentTransform, userData);
        }

        public override void OnDetached(UnityGameFramework.Runtime.EntityLogic childEntity, object userData)
        {
            base.OnDetached(childEntity, userData);
        }

        public override void OnAttachTo(UnityGameFramework.Runtime.EntityLogic parentEntity, Transform parentTransform, object userData)
        {
            base.OnAttachTo(parentEntity, parentTransform, userData);
        }

        public override void OnDetachFrom(UnityGameFramework.Runtime.EntityLogic parentEntity, object userData)
        {
            base.OnDetachFrom(parentEntity, userData);
        }

        private void SetTransform()
        {
            CachedTransform.position = m_EntityData.Position;
        }

        private void UpdateShadow()
        {

            // The shadow lies on the ground plane under the entity, so y is 0 and only x and z
            // follow the entity.
            Vector4 worldPos = new Vector4(transform.position.x, 0, transform.position.z);
            // The light direction converts to a Vector4 with w set to 0.
            Vector4 shadowProjDir = lightTran.forward;

            mat.SetVector("_WorldPos", worldPos);
            mat.SetVector("_ShadowProjDir", shadowProjDir);
            mat.SetVector("_ShadowPlane", new Vector4(0, 1, 0, 0.1f));
            mat.SetVector("_ShadowFadeParams", new Vector4(0, 1.5f, 0.7f, 0));
            mat.SetFloat("_ShadowFalloff", 1.35f);
        }
    }
}
