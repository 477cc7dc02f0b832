/*
 * Wraps an Animator with trigger names and a CancellationTokenSource: Show creates the source,
 * Hide cancels it and clears triggers, and ChangeAnimation sets one trigger, with Fire, Fire2, Win
 * and Fail waiting on the source's token before chaining to Stand, Stand, Win2 or Fail2. Show must
 * run before a timed state, since those waits read cts.Token.
 */
using System.Threading;
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// 动画状态机控制
    /// </summary>
    internal class BatteryAnimationCtrl
    {
        private Animator animator;

        #region 动画名称
        /// <summary>
        /// Each string must match a trigger parameter in the Animator controller.
        /// </summary>
        public string Stand = "Stand";
        public string Win = "Win";
        public string Fail = "Fail";
        public string Cut = "Cut";
        public string Fire = "Fire";
        public string Fire2 = "Fire2";
        public string Fail2 = "Fail2";
        public string Win2 = "Win2";

        #endregion

        private CancellationTokenSource cts;

        public BatteryAnimationCtrl(Animator animator)
        {
            this.animator = animator;
        }
        /// <summary>
        /// 展示
        /// </summary>
        public void Show()
        {
            StartASync();
        }

        public void Hide()
        {
            CancelAsync();
            ResetAnimationState();
        }

        public async void ChangeAnimation(BatteryAnimation animation)
        {
            // Inactive or disabled animators are skipped, so states requested while the entity is
            // hidden are dropped.
            if (!animator.isActiveAndEnabled)
                return;
            // Clears leftover triggers so an unconsumed earlier one cannot fire after this one;
            // Stand is not in the reset list.
            ResetAnimationState();
            switch (animation)
            {
                case BatteryAnimation.Stand:
                    animator.SetTrigger(Stand);
                    break;
                case BatteryAnimation.Fire:
                    animator.SetTrigger(Fire);
                    // Example: after Fire, Stand is requested 1000 ms later unless the token is
                    // cancelled first.
                    await GameEntry.Timer.WaitAsync(1000, cts.Token);
                    ChangeAnimation(BatteryAnimation.Stand);
                    break;
                case BatteryAnimation.Fire2:
                    animator.SetTrigger(Fire2);
                    await GameEntry.Timer.WaitAsync(1200, cts.Token);
                    ChangeAnimation(BatteryAnimation.Stand);
                    break;
                case BatteryAnimation.Fail:
                    animator.SetTrigger(Fail);
                    // Cancels the source used by any earlier Fire wait and makes a new one, so
                    // that wait's Stand switch is tied to a cancelled token and cannot overwrite
                    // the end pose.
                    CancelAsync();
                    StartASync();
                    // Fail2 follows Fail after 2330 ms.
                    await GameEntry.Timer.WaitAsync(2330, cts.Token);
                    ChangeAnimation(BatteryAnimation.Fail2);
                    break;
                case BatteryAnimation.Fail2:
                    animator.SetTrigger(Fail2);
                    break;
                case BatteryAnimation.Win:
                    animator.SetTrigger(Win);
                    CancelAsync();
                    StartASync();
                    await GameEntry.Timer.WaitAsync(1000, cts.Token);
                    ChangeAnimation(BatteryAnimation.Win2);
                    break;
                case BatteryAnimation.Win2:
                    animator.SetTrigger(Win2);
                    break;
                case BatteryAnimation.Cut:
                    animator.SetTrigger(Cut);
                    break;
            }
        }

        private void ResetAnimationState()
        {
            if (!animator.isActiveAndEnabled)
                return;
            animator.ResetTrigger(Fire);
            animator.ResetTrigger(Fail);
            animator.ResetTrigger(Win);
            animator.ResetTrigger(Cut);
            animator.ResetTrigger(Fail2);
            animator.ResetTrigger(Win2);
        }



        private void StartASync()
        {
            cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Safe to call twice: after cancelling, cts stays null until StartASync runs.
        /// </summary>
        private void CancelAsync()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }
        }
    }
}
