/*
 * Drives a character's Animator, and optionally a second time animator that mirrors it, through
 * named triggers, bools and a status integer. ChangeAnimationState applies the same change to
 * both: pending triggers are cleared, the trigger or bool for the requested state is set, then the
 * status value is written. Clip lengths for death and turning are read once in the constructor, so
 * callers can time their own steps against them.
 */
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// 动画的控制器
    /// </summary>
    public class AnimaCtrl
    {
        #region 字符串
        /// <summary>
        /// 跑步
        /// </summary>
        string isRun = "isRun";
        /// <summary>
        /// 行走
        /// </summary>
        string isMove = "isMove";
        /// <summary>
        /// 死亡
        /// </summary>
        string isDeath = "isDeath";
        /// <summary>
        /// 睡眠
        /// </summary>
        string isSleep = "isSleep";
        /// <summary>
        /// 被包围
        /// </summary>
        string isBack = "isBack";
        /// <summary>
        /// 包围接触
        /// </summary>
        string isTrapped = "isTrapped";
        /// <summary>
        /// 进入包围
        /// </summary>
        string Trapped = "Trapped";
        /// <summary>
        /// 放下气球
        /// </summary>
        string isTrappedOver = "isTrappedOver";
        /// <summary>
        /// 舞会状态
        /// </summary>
        string isDisco = "isDisco";
        /// <summary>
        /// 病毒状态
        /// </summary>
        string status = "status";

        /// <summary>
        /// Base name for skill triggers; a number is appended, as in skill_3.
        /// </summary>
        string skill = "skill";

        #endregion

        #region 变量
        private Animator animator;
        private AnimationState currAnistate;
        private Animator timeAnimator;
        private JsAnimaState currState;

        /// <summary>
        /// 转身的时间
        /// </summary>
        private float turnLength;

        private float deathLength;
        #endregion

        #region 构造函数
        /// <summary>
        /// The animator must already have a runtime controller, because GetLength reads its clips
        /// here.
        /// </summary>
        public AnimaCtrl(Animator animator,Animator timeAnimator=null)
        {
            this.animator = animator;
            this.timeAnimator = timeAnimator;
            this.GetLength();
        }
        #endregion

        #region 外部方法
        public void OnHide()
        {
            currState = JsAnimaState.Null;
        }
        /// <summary>
        /// 移除动画的回调
        /// </summary>
        public void RemoveAnimaCallBack()
        {

        }
        /// <summary>
        /// 改变动画的状态
        /// </summary>
        /// <param name="animaState"></param>
        /// <param name="status">病毒状态</param>
        public void ChangeAnimationState(JsAnimaState animaState, AnimaStatus status)
        {
            ChangeAnimation(animator, animaState, status);
            // The second animator gets the identical state and status, so both stay in step.
            if (timeAnimator != null)
            {
                ChangeAnimation(timeAnimator, animaState, status);
            }
        }

        void ChangeAnimation(Animator animator, JsAnimaState animaState, AnimaStatus status)
        {
            // A disabled or inactive animator is skipped entirely, status included, so it won't
            // catch up when it is re-enabled.
            if (animator.isActiveAndEnabled == false) return;
            // Clearing leftover triggers first stops an earlier, unconsumed trigger from firing
            // after the new one.
            Reset(animator);
            switch (animaState)
            {
                case JsAnimaState.Run:
                    animator.SetTrigger(isRun);
                    break;
                case JsAnimaState.Walk:
                    animator.SetTrigger(isMove);
                    break;
                case JsAnimaState.Back:
                    animator.SetTrigger(isBack);
                    break;
                case JsAnimaState.Sleep:
                    animator.SetTrigger(isSleep);
                    break;
                case JsAnimaState.Death:
                    animator.SetTrigger(isDeath);
                    break;
                case JsAnimaState.Disco:
                    animator.SetTrigger(isDisco);
                    break;
                case JsAnimaState.Trapped:
                    // Trapped sets a bool plus a trigger, and TrappedOver sets only a bool. Reset
                    // clears triggers only, so these bools stay set until something else changes
                    // them.
                    animator.SetBool(isTrapped, true);
                    animator.SetTrigger(Trapped);
                    break;
                case JsAnimaState.TrappedOver:
                    animator.SetBool(isTrappedOver, true);
                    break;
                case JsAnimaState.Skill:
                    int skillNumber;
                    // Process 6 picks a random skill clip: Random.Range with ints excludes the
                    // upper bound, giving 1 to 5. Other processes use their own number, e.g.
                    // process 2 fires skill_2.
                    if (GameEntry.Level.CurProcess == 6)
                        skillNumber = Random.Range(1, 6);
                    else
                        skillNumber = GameEntry.Level.CurProcess;
                    animator.SetTrigger($"{skill}_{skillNumber}");
                    break;
                default:
                    break;
            }
            // Status is written on every change, even for states that have no case above.
            animator.SetInteger(this.status, (int)status);
            currState = animaState;

        }

        /// <summary>
        /// 重置动画状态
        /// </summary>
        public void ResetAnimationState()
        {
            Reset(animator);
            if (timeAnimator != null)
            {
                Reset(timeAnimator);
            }
        }

        /// <summary>
        /// ResetAnimationState calls this on both animators to drop queued triggers without
        /// starting a new state.
        /// </summary>
        private void Reset(Animator animator)
        {
            animator.ResetTrigger(isRun);
            animator.ResetTrigger(isSleep);
            animator.ResetTrigger(isMove);
            animator.ResetTrigger(isBack);
            animator.ResetTrigger(isDeath);
            animator.ResetTrigger(isDisco);
            animator.ResetTrigger(Trapped);
        }
        /// <summary>
        /// 获取转身的时间
        /// </summary>
        /// <returns></returns>
        public float TurnLength()
        {
            return turnLength;
        }
        public float DeathLength()
        {
            return deathLength;
        }
        #endregion
        #region 内部方法
        /// <summary>
        /// 获取动画的长度
        /// </summary>
        void GetLength()
        {
            // Lengths come from the controller's clips by exact name; a missing death or turn1
            // clip leaves its length at 0.
            AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
            foreach (AnimationClip item in clips)
            {
                switch (item.name)
                {
                    case "death":
                        deathLength = item.length;
                        break;
                    case "turn1":
                        turnLength = item.length;
                        break;

                    default:
                        break;
                }
            }
        }

        #endregion
    }

}
