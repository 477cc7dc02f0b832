/*
 * Drives one cannon entity: OnInit caches child nodes, materials and an animation controller once,
 * OnShow reads BatteryDate to pick the active or dimmed look, restarts the controller, restores
 * scale and loads textures, and OnHide stops the controller. Position and facing come from
 * GameEntry.Map by index, clicks hand the cannon to the fire manager, and ChangeAnimation plays
 * muzzle particles for fire states before passing the state on.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// 烈焰大炮筒
    /// </summary>
    public class Battery : EntityBase
    {
        #region 物体
        private GameObject nurse;
        #endregion

        #region 材质
        private Material nurseMat;
        #endregion

        #region 数据
        private BatteryDate batteryDate;
        #endregion

        #region 动画
        private BatteryAnimationCtrl animationCtrl;
        #endregion

        #region 发泡点
        public Transform FireTran { get; private set; }
        public Transform NextTran { get; private set; }

        #endregion

        #region 原本的缩放值
        /// <summary>
        /// Restored in OnShow because LookAtCamera grows the cannon to 1.5 times this value, which
        /// a reused entity would otherwise keep.
        /// </summary>
        private Vector3 orignalScale;
        public Vector3 OrignalScale
        {
            get { return orignalScale; }
        }
        #endregion


        private GameObject ban;

        private ParticleSystem attackEffect;

        private GameObject comboNode;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            orignalScale = CachedTransform.localScale;
            FireTran = transform.Find("firePos");
            NextTran = transform.Find("Bone02/Bone11");
            nurse = transform.Find("nurse").gameObject;
            // Reading .material gives this renderer its own material instance, so alpha and
            // texture changes touch only this cannon; the base class also uses it as mat for
            // shadow updates.
            mat = transform.Find("pao").GetComponent<SkinnedMeshRenderer>().material;
            // sharedMaterial is the asset itself, so the texture set in SetMaterial shows on every
            // renderer that uses it.
            nurseMat = transform.Find("nurse").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
            animationCtrl = new BatteryAnimationCtrl(CachedTransform.GetComponent<Animator>());
            attackEffect = transform.Find("Bone02/Bone006/pao_attack").GetComponent<ParticleSystem>();
            comboNode = transform.Find("combo").gameObject;
            ban = transform.Find("ban").gameObject;
            // Takes combo children 1 to 3, skipping child 0.
            for(int i = 0; i < 3; i++)
            {
                comboList.Add(comboNode.transform.GetChild(i+1).gameObject);
            }
        }

        private List<GameObject> comboList = new List<GameObject>();

        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            batteryDate = userData as BatteryDate;
            // Index 0 is the active cannon; any other index gets the dimmed status 1.
            if (batteryDate.BatterIndex == 0)
            {
                SetStatus(0);
            }
            else
            {
                SetStatus(1);
            }
            animationCtrl.Show();
            CachedTransform.localScale = orignalScale;
            RegisterEvent();
            SetMaterial();
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            animationCtrl.Hide();
            UnRegisterEvent();
        }



        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public void LookAtBorn()
        {
            Vector3 dir = GameEntry.Map.GetBornPos() - CachedTransform.position;
            // Zeroing y keeps the cannon upright, so it turns only around the vertical axis toward
            // the spawn point.
            CachedTransform.forward =new Vector3( dir.x, 0f,dir.z);
        }
        public void SetPosition(int index)
        {
            CachedTransform.position = GameEntry.Map.GetBatteryPos(index);
        }

        public void SetRation(int index)
        {
            CachedTransform.localEulerAngles = GameEntry.Map.GetBatteryEuler(index);
        }

        public void LookAtCamera(bool isWin)
        {
            comboNode.SetActive(false);
            // Both branches turn to local yaw 180 over 0.6 s while scaling to 1.5 times the
            // original size; only the animation started after the turn differs.
            if (isWin)
            {
                CachedTransform.DOLocalRotate(new Vector3(0, 180, 0f), 0.6f).OnComplete(() =>
                {
                    ChangeAnimation(BatteryAnimation.Win);
                });
                CachedTransform.DOScale(orignalScale * 1.5f, 0.6f);
            }
            else
            {
                CachedTransform.DOLocalRotate(new Vector3(0, 180, 0), 0.6f).OnComplete(() =>
                {
                    ChangeAnimation(BatteryAnimation.Fail);
                });
                CachedTransform.DOScale(orignalScale * 1.5f, 0.6f);
            }
        }

        public void OnMouseDown()
        {
            // Clicks are ignored until the guide is finished; then the ball is switched before the
            // battery.
            if (GameEntry.Guide.IsFinishGuide)
            {
                GameBulletinBord.FireManager.ChangeBall(this);
                GameBulletinBord.FireManager.ChangeBattery(this);
            }
        }

        public void SetStatus(int status)
        {
            // Status 0 shows the nurse with _AlphaFlag 1 and no alpha reduction; status 1 hides
            // the nurse and combo node, sets _AlphaFlag to -1 and reduces alpha by 0.5.
            if (status == 0)
            {
                nurse.SetActive(true);
                mat.SetFloat("_AlphaFlag", 1);
                mat.SetFloat("_AlphaReduceValue", 0);
            }
            else
            {
                comboNode.SetActive(false);
                nurse.SetActive(false);
                mat.SetFloat("_AlphaFlag", -1);
                mat.SetFloat("_AlphaReduceValue", 0.5f);
            }
        }

        public void ChangeAnimation(BatteryAnimation ani)
        {
            if (ani == BatteryAnimation.Fire || ani == BatteryAnimation.Fire2)
            {
                attackEffect.Play();
            }
            animationCtrl.ChangeAnimation(ani);
        }


        /// <summary>
        /// async void, so callers do not wait: texture 0 goes to the nurse material and then
        /// texture 1 to the cannon material, each applied only when the result is LoadInfoSuccess;
        /// a failed first load does not stop the second.
        /// </summary>
        private async void SetMaterial()
        {
            var result = await ResourcesUtiliy.LoadResourceAsync(AssetUtility.GetBatteryTexture(0));
            if (result.GetType() == typeof(LoadInfoSuccess))
            {
                var tex = (result as LoadInfoSuccess).Asset as Texture;
                nurseMat.SetTexture("_MainTex", tex);
            }
            var result2 = await ResourcesUtiliy.LoadResourceAsync(AssetUtility.GetBatteryTexture(1));
            if (result2.GetType() == typeof(LoadInfoSuccess))
            {
                var tex = (result2 as LoadInfoSuccess).Asset as Texture;
                mat.SetTexture("_MainTex", tex);
            }
        }

        #region 事件处理方法
        private void RegisterEvent()
        {
            
        }

        private void UnRegisterEvent()
        {
           
        }
        #endregion
    }
}
