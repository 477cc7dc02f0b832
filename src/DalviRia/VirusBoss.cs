/*
 * Defines a boss virus with 30 health that hits wear down rather than clear in one go, shown
 * through an HP bar, plus a skill controller picked by the current level process. OnShow sets the
 * model material from the BallDate passed as userData and places the boss effect. Unless the boss
 * is only a display copy, OnShow also fills health, opens the bar and builds the skills. OnUpdate
 * ticks the skills and OnHide tears them down under the same display check, so display copies
 * never touch skillCtrl. Each hit lowers currHeath, redraws the bar and reports a kill once health
 * reaches zero or below.
 */
using Spine.Unity;
using UnityEngine;
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Resource;
using PathCreation;
using DG.Tweening;

namespace DalviRia
{
    public class VirusBoss : Virus
    {
        #region 十大Boss
        /// <summary>
        /// 病毒的最大生命值
        /// </summary>
        private int totalHeath = 30;
        /// <summary>
        /// 当前生命值
        /// </summary>
        private int currHeath;
        /// <summary>
        /// 病毒的当前生命值
        /// </summary>
        public int CurrHeath
        {
            get { return currHeath; }
        }
        private SkillCtrl skillCtrl;

        public SkillCtrl SkillCtrl { get { return skillCtrl; } }

        #endregion


        #region 重写父类方法
        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="userData"></param>
        public override void OnShow(object userData)
        {
            // userData must be a BallDate; its material goes on the skinned model before
            // base.OnShow runs.
            mat = (userData as BallDate).ModelMaterial;
            base.transform.Find("js/model").GetComponent<SkinnedMeshRenderer>().sharedMaterial = mat;
            base.OnShow(userData);

            // SetBossEffectTran is handed over as a callback that positions the effect transform
            // by boss level.
            GameEntry.Effect.VirusBossEffect(Entity.Id, date.BossLevel,SetBossEffectTran);
            // Display bosses stop here: no health reset, no HP bar and no skill controller.
            if (date.IsDisplay)
            { return; }
            currHeath = totalHeath;
            OpenHPForm();
            // Processes 1 to 6 each pick their own skill set; any other value builds none.
            switch (GameEntry.Level.CurProcess)
            {
                case 1:
                    skillCtrl = new SkillCtrl(new BlueBossSkill(this));
                    break;
                case 2:
                    skillCtrl = new SkillCtrl(new PurpleBossSkill(this));

                    break;
                case 3:
                    skillCtrl = new SkillCtrl(new YellowBossSkill(this));

                    break;
                case 4:
                    skillCtrl = new SkillCtrl(new WhiteBossSkill(this));

                    break;
                case 5:
                    skillCtrl = new SkillCtrl(new RedBossSkill(this));

                    break;
                case 6:
                    skillCtrl = new SkillCtrl(new GreenBossSkill(this));

                    break;

            }
        }
        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // Skills stop ticking once the boss is dead, and never run for a display copy.
            if (!IsDeath && !date.IsDisplay)
                skillCtrl.Update(elapseSeconds);
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            // Mirrors the display check in OnShow, since only non-display bosses created a skill
            // controller and an HP bar.
            if (!date.IsDisplay)
            {
                skillCtrl.Destory();
                CloseHpForm();
            }
            base.OnHide(isShutdown, userData);
        }
        /// <summary>
        /// 发射的球与该病毒链接时的方法。
        /// </summary>
        /// <param name="insertBall"> 插入的球。 </param>
        /// <returns> 返回true说明可以消除病毒，否则为false。 </returns>
        public override bool IsCanEliminate(Ball insertBall)
        {

            // 如果有遮盖，就不再进行下面的步骤，直接消除遮盖，并且扣除遮盖的病毒数量。
            if (EliminateCover())
            { return false; }

            // Damage by inserted ball type: a normal ball or two-colour pill deals 1, a strong
            // pill 2, any other type 0. E.g. from 30, fifteen strong pills reach 0. The bar is
            // redrawn even when the damage is 0.
            int reduceHealth = 0;
            if (insertBall.BallDate.BallType == BallType.normal || insertBall.BallDate.BallType == BallType.pillDoubleColor)
            {
                reduceHealth = 1;
            }
            else if (insertBall.BallDate.BallType == BallType.pillStrong)
            {
                reduceHealth = 2;
            }
            currHeath -= reduceHealth;
            ReduceHP();
            // Health can pass below zero, e.g. 1 minus 2 gives -1, and that still counts as a
            // kill.
            if (currHeath <= 0)
            {
                GameEntry.Task.CompleteTask((int)TaskType.KillBoss);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 发射的球与该病毒链接时的方法。
        /// </summary>
        /// <param name="fireBall"> 发射的球。 </param>
        /// <returns> 返回true说明可以消除病毒，否则为false。 </returns>
        public override bool IsCanEliminate(FireBall fireBall)
        {
            // 如果有遮盖，就不再进行下面的步骤，直接消除遮盖，并且扣除遮盖的病毒数量。
            if (EliminateCover())
            { return false; }
            // A fired special pill deals 3 and a same pill 1, while any other type deals nothing;
            // from 30, ten special pills kill the boss.
            int reduceHealth = 0;
            if (fireBall.BallDate.BallType == BallType.pillSpecial)
            {
                reduceHealth = 3;
            }
            else if (fireBall.BallDate.BallType == BallType.pillSame)
            {
                reduceHealth = 1;
            }
            currHeath -= reduceHealth;
            ReduceHP();
            if (currHeath <= 0)
            {
                GameEntry.Task.CompleteTask((int)TaskType.KillBoss);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 返回是否消除
        /// </summary>
        /// <param name="isEliminate"></param>
        /// <returns></returns>
        public override bool IsCanEliminate(bool isEliminate)
        {
            // Unlike the other viruses' pass-through overloads, this one drops no coins.
            return isEliminate;
        }

        /// <summary>
        /// 设置渲染队列
        /// </summary>
        /// <param name="value"></param>
        public override void SetRenderQueue(int value)
        {
            base.SetRenderQueue(value);
            // The HP bar tied to this object follows the boss's render queue.
            GameEntry.Hp.SetHpRender(gameObject, value);

        }

        /// <summary>
        /// 开启生命条
        /// </summary>
        private void OpenHPForm()
        {
            GameEntry.Hp.ProductHp(gameObject);
        }
        /// <summary>
        /// 减血
        /// </summary>
        private void ReduceHP()
        {
            GameEntry.Hp.ReduceHp(gameObject, currHeath, totalHeath);
        }
        /// <summary>
        /// 减血
        /// </summary>
        public void ReduceHp(int reduce)
        {
            // Lowers health and redraws the bar, but does not check for death or report the task.
            currHeath -= reduce;
            GameEntry.Hp.ReduceHp(gameObject, currHeath, totalHeath);
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void CloseHpForm()
        {
            GameEntry.Hp.Death(gameObject);
        }
        /// <summary>
        /// 修改特效效果
        /// </summary>
        /// <param name="bossEffectTran"></param>
        private void SetBossEffectTran(Transform bossEffectTran)
        {
            // Places the effect for boss levels 1 to 5; level 3 also turns it -90 degrees on X,
            // and other levels leave the transform untouched.
            switch (date.BossLevel)
            {
                case 1:
                    bossEffectTran.localPosition = new Vector3(0f, 1.93f, 0f);
                    bossEffectTran.localEulerAngles = Vector3.zero;
                    break;
                case 2:
                    bossEffectTran.localPosition = new Vector3(0f, 0.27f, 0f);
                    bossEffectTran.localEulerAngles = Vector3.zero;
                    break;
                case 3:
                    bossEffectTran.localPosition = new Vector3(0f, -0.71f, 0f);
                    bossEffectTran.localEulerAngles = new Vector3(-90, 0f, 0f);
                    break;
                case 4:
                    bossEffectTran.localPosition = new Vector3(0f, 0.48f, 0f);
                    bossEffectTran.localEulerAngles = Vector3.zero;
                    break;
                case 5:
                    bossEffectTran.localPosition = new Vector3(0f, 0.87f, 0f);
                    bossEffectTran.localEulerAngles = Vector3.zero;
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
