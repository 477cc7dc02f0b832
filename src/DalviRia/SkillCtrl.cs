/*
 * Drives one skill on a timer. Update adds the frame time to an interval timer; once it passes the
 * skill's IntervalTime, the timer is reset and ExecuteBefore is called. A duration timer then runs
 * until DurationTime, when ExecuteEnd is called. Detoxify cancels the cycle and ends the skill at
 * once, and Destory does the same and then drops the skill reference.
 */
using UnityEngine;

namespace DalviRia
{
    public class SkillCtrl
    {
        public BaseSkill Skill { get { return skill; } }
        BaseSkill skill;
        float interalTimer;
        float durationTimer;
        bool isRelease;
        public SkillCtrl(BaseSkill skill)
        {
            this.skill = skill;
        }
        public void Update(float dt)
        {
            interalTimer += dt;
            // The comparison is strictly greater: with IntervalTime 15 and 1-second steps, release
            // happens on the 16th update.
            if (interalTimer > skill.IntervalTime)
            {
                interalTimer = 0;
                isRelease = true;
                skill.ExecuteBefore();
            }
            if (isRelease)
            {
                durationTimer += dt;
                // The release frame's dt is counted at once, so with DurationTime 8 and 1-second
                // steps ExecuteEnd runs on the 8th update, counting the release frame.
                if (durationTimer >= skill.DurationTime)
                {
                    durationTimer = 0;
                    isRelease = false;
                    skill.ExecuteEnd();
                }
            }
        }
        public void Detoxify()
        {
            // Both timers are reset, so after Detoxify the next release needs a full interval;
            // ExecuteEnd is called even if no release was in progress.
            interalTimer = 0;
            durationTimer = 0;
            isRelease = false;
            skill.ExecuteEnd();
            isRelease = false;
        }
        public void Destory()
        {
            // Detoxify runs first so the skill's end effects are undone before the reference is
            // dropped.
            Detoxify();
            skill = null;
        }
    }
}
