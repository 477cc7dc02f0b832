// The project's own base of a boss skill: released every IntervalTime (attack effect first), lasting DurationTime.
namespace DalviRia
{
    /// <summary>
    /// Subclasses put the effect in Execute and undo it in ExecuteEnd. They call base.ExecuteEnd so
    /// the release flag is cleared, as BlueBossSkill does.
    /// </summary>
    public abstract class BaseSkill
    {
        protected VirusBoss virusBoss;
        protected TailEffectDir tailEffectDir = TailEffectDir.None;
        /// <summary>
        /// Set by ExecuteBefore and cleared by ExecuteEnd. If the skill ends before the attack
        /// effect arrives, the effect's callback sees false and skips Execute.
        /// </summary>
        private bool isRelease;

        public float IntervalTime { get; private set; }

        public float DurationTime { get; private set; }

        protected BaseSkill(VirusBoss virusBoss, float intervalTime, float durationTime)
        {
            this.virusBoss = virusBoss;
            IntervalTime = intervalTime;
            DurationTime = durationTime;
        }

        /// <summary>
        /// 释放前：播放技能动画，攻击特效到达炮台后执行技能
        /// </summary>
        public void ExecuteBefore()
        {
            isRelease = true;
            virusBoss.ChangeAnimationState(JsAnimaState.Skill, AnimaStatus.Normal);
            // Execute is not called here but from the effect's completion callback.
            GameEntry.Effect.VirusBossAttackEffect(virusBoss.CachedTransform.position, virusBoss.BallDate.BossLevel, () =>
            {
                //技能已结束时不再执行
                if (isRelease)
                {
                    Execute();
                }
            }, tailEffectDir);
        }

        public virtual void Execute()
        {
        }

        public virtual void ExecuteEnd()
        {
            isRelease = false;
        }
    }
}
