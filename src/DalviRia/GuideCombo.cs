/*
 * Declares a guide form whose lifecycle overrides only forward to UGuiForm. Its one helper spawns
 * a normal-type virus entity of a given color synchronously through the entity system. It places
 * the virus at a parent transform's world position with a fixed rotation and unit scale, then
 * switches its animation to the Disco state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DalviRia
{
    public class GuideCombo : UGuiForm
    {
        public Button bgBtn;
        public GameObject continueLab;

        public GameObject combo2;
        public GameObject virusStop;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
        }

        /// <summary>
        /// Gets a fresh serial id, builds display-enabled BallDate data for a normal ball of the
        /// given color, and shows the entity using the asset path chosen by type and color.
        /// </summary>
        void disPlayVirus(Transform parent, BallColor virusColor)
        {
            var virusId = EntityExtension.GenerateSerialId(GameEntry.Entity);
            BallType type = BallType.normal;
            BallColor color = virusColor;
            BallDate ballData = null;
            ballData = new BallDate(virusId, type, color, 0, false,false);
            ballData.SetDisplay(true);
            UnityGameFramework.Runtime.Entity loadEntity = GameEntry.Entity.ShowEntitySynchronous(virusId, typeof(Normal), AssetUtility.GetJsAsset(type,color), color.ToString(), ballData);
            loadEntity.Logic.CachedTransform.position = parent.position;
            // The fixed Euler angles (20, 180, -90) are applied in local space after the world
            // position has been set.
            loadEntity.Logic.CachedTransform.localEulerAngles = new Vector3(20f, 180f, -90f);
            loadEntity.Logic.CachedTransform.localScale = Vector3.one;
            (loadEntity.Logic as Virus).AnimaCtrl.ChangeAnimationState(JsAnimaState.Disco, AnimaStatus.Normal);
        }
    }
}
