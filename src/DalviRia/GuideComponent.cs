/*
 * Runs the newcomer tutorial. GuideStart pauses play and opens the guide form, and OpenGuideForm
 * keeps that form's id and disables buttons. GuideEnd closes the form and counts finished rounds:
 * after the first it waits and starts another, and after the second it calls FinishGuide.
 * FinishGuide saves completion in settings, shows a dialogue and re-enables buttons. Outside
 * normal game mode, every completion query reports true, so none of the tutorial gating applies
 * there.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class GuideComponent : GameFrameworkComponent
    {
        /// <summary>
        /// 每种引导步数消除的数量
        /// </summary>
        private int[] guideMaxSumArray = new int[] { 4, 2, 2,3 };

        /// <summary>
        /// 对应颜色
        /// </summary>
        private int[] guideColorIndexArray = new int[] { 1, 3, 2, 3 }; //1-蓝色 2-绿色 3-红色

        /// <summary>
        /// 是否做完新手引导
        /// </summary>
        private bool isFinishGuide = false;

        /// <summary>
        /// 是否完成消灭病毒的引导
        /// </summary>
        private bool isCompleteVirus = false;

        /// <summary>
        /// 是否完成扔出炸弹引导
        /// </summary>
        private bool isCompleteFireBall = false;

        /// <summary>
        /// NPC位置
        /// </summary>
        private Vector3 targetPos;

        /// <summary>
        /// 角度
        /// </summary>
        private float angle;

        /// <summary>
        /// 引导界面Id
        /// </summary>
        private int guideFormId;

        /// <summary>
        /// 已结束的引导步数
        /// </summary>
        private int guideEndCount = 0;

        public bool IsFinishGuide
        {
            // Outside normal game mode this returns true, so callers treat the tutorial as done.
            // Otherwise the persisted setting decides.
            get
            {
                if (!GameDate.IsNormalGame())
                {
                    return true;
                }
                return GameEntry.Setting.GetBool(SettingKey.IsFinishGuide);
            }
        }

        public bool IsCompleteVirus
        {
            // Once the whole tutorial is finished, or outside normal game mode, this is true
            // whatever the in-memory flag says.
            get
            {
                if (IsFinishGuide || !GameDate.IsNormalGame())
                {
                    return true;
                }
                return isCompleteVirus;
            }
        }

        public bool IsCompleteFireBall
        {
            get
            {
                if (IsFinishGuide || !GameDate.IsNormalGame())
                {
                    return true;
                }
                return isCompleteFireBall;
            }
        }

        public int[] GuideMaxSumArray
        {
            get { return guideMaxSumArray; }
        }
        public int[] GuideColorIndexArray
        {
            get { return guideColorIndexArray; }
        }
        public Vector3 TargetPos
        {
            get => targetPos;
            set
            {
                targetPos = value;
            }
        }
        public float Angle
        {
            // Enforces a floor of 20. A stored 15 reads back as 20, while 35 reads as 35. The
            // negated comparison also turns NaN into 20, because NaN >= 20 is false.
            get
            {
                if (!(angle >= 20))
                {
                    return 20;
                }
                return angle;
            }
            set
            {
                angle = value;
            }
        }

        /// <summary>
        /// 完成新手引导
        /// </summary>
        public async void FinishGuide()
        {
            // Persisted first, so IsFinishGuide reports true immediately, even while the awaited
            // delay below is still running.
            isFinishGuide = true;
            GameEntry.Setting.SetBool(SettingKey.IsFinishGuide, isFinishGuide);
            // Resets the round counter so GuideEnd would start counting from zero again.
            guideEndCount = 0;
            await GameEntry.Timer.WaitAsync(1000);
            GameEntry.SimpleEvent.SendMsg("Stop");
            // Dialogue 7's close callback resumes play with Continue(false).
            DialogueFormData dialogueFormData = new DialogueFormData(7, () =>
            {
                GameEntry.SimpleEvent.SendMsg("Continue", false);
            });
            GameEntry.UI.OpenUIForm(UIType.DialogueForm, dialogueFormData);
            // Sent straight after opening the dialogue, not from its callback, so buttons are
            // usable while the dialogue is still up.
            GameEntry.SimpleEvent.SendMsg("BtnCanUse", true);
        }

        /// <summary>
        /// 完成击中病毒引导
        /// </summary>
        public void CompleteVirus()
        {
            isCompleteVirus = true;
        }

        /// <summary>
        /// 完成火球攻击引导
        /// </summary>
        public void CompleteFireBall()
        {
            isCompleteFireBall = true;
        }

        /// <summary>
        /// 打开引导界面
        /// </summary>
        public void OpenGuideForm(int index)
        {
            // Keeps the returned id because GuideEnd closes the form by it.
            guideFormId = GameEntry.UI.OpenUIForm(UIType.GuideForm, index);
            GameEntry.SimpleEvent.SendMsg("BtnCanUse", false);
        }

        /// <summary>
        /// Trace: the first call takes the count to 1, waits, then restarts the guide through
        /// GameEntry.Guide. The second call takes it to 2 and runs FinishGuide, which sets the
        /// count back to 0. async void, so callers cannot await the delay.
        /// </summary>
        public async void GuideEnd()
        {
            guideEndCount++;
            GameEntry.SimpleEvent.SendMsg("Continue",false);
            GameEntry.UI.CloseUIForm(guideFormId);
            if (guideEndCount >= 2)
            {
                FinishGuide();
            }
            else
            {
                await GameEntry.Timer.WaitAsync(1000);
                GameEntry.Guide.GuideStart();
            }
        }

        /// <summary>
        /// 通关发射1-2个泡泡
        /// </summary>
        public void GuideStart()
        {
            // Play is paused before the form opens. GuideEnd later resumes it with
            // Continue(false).
            GameEntry.SimpleEvent.SendMsg("Stop");
            OpenGuideForm(1);
        }

        private bool isCompleteGuide(GuideType guideType)
        {
            if (!GameDate.IsNormalGame())
            {
                return true;
            }
            // Keyed by the enum value's name and defaulting to false, so each GuideType has its
            // own saved flag. Outside normal game mode every type counts as complete.
            return GameEntry.Setting.GetBool(guideType.ToString(),false);
        }

        private void completeGuide(GuideType guideType)
        {
            GameEntry.Setting.SetBool(guideType.ToString(), true);
        }
    }
}
