/*
 * Drives an NPC's Animator through trigger names. Win and Fail each set their trigger, wait one
 * second on a cancellable timer, and then call ChangeAnimation again to chain into Win2 or Fail2.
 * Show, Hide and those waits share one CancellationTokenSource: Show creates it, Hide cancels and
 * clears it and resets the triggers, and each Win or Fail call replaces it, which cancels the
 * token an earlier pending wait was using.
 */
using UnityEngine;

namespace DalviRia
{
    public class NPCAnimatonCtrl
    {
        public string Stand = "Stand";
        public string Win = "Win";
        public string Fail = "Fail";
        public string Fail2 = "Fail2";
        public string Win2 = "Win2";

        private Animator animator;

        private System.Threading.CancellationTokenSource cts;

        public NPCAnimatonCtrl(Animator animator)
        {
            this.animator = animator;
        }

        public void Show()
        {
            StartASync();
        }

        public void Hide()
        {
            CancelAsync();
            ResetAnimationState();
        }

        public async void ChangeAnimation(NPCAnimation animation)
        {
            if (!animator.isActiveAndEnabled)
            {
                return;
            }

            // Clears leftover Win, Fail, Win2 and Fail2 triggers first, so an unconsumed earlier
            // trigger cannot fire after the new one; Stand is not among them.
            ResetAnimationState();
            switch (animation)
            {
                case NPCAnimation.Stand:
                    animator.SetTrigger(Stand);
                    break;
                case NPCAnimation.Fail:
                    animator.SetTrigger(Fail);
                    // Cancelling before creating a fresh source means a second Win or Fail, sent
                    // while the first is still waiting, cancels that earlier wait's token instead
                    // of leaving both chains running.
                    CancelAsync();
                    StartASync();
                    await GameEntry.Timer.WaitAsync(1000, cts.Token);
                    ChangeAnimation(NPCAnimation.Fail2);
                    break;
                case NPCAnimation.Fail2:
                    animator.SetTrigger(Fail2);
                    break;
                case NPCAnimation.Win:
                    animator.SetTrigger(Win);
                    CancelAsync();
                    StartASync();
                    await GameEntry.Timer.WaitAsync(1000, cts.Token);
                    ChangeAnimation(NPCAnimation.Win2);
                    break;
                case NPCAnimation.Win2:
                    animator.SetTrigger(Win2);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing when the Animator is inactive or disabled, so Hide on an inactive NPC
        /// leaves the triggers as they are.
        /// </summary>
        private void ResetAnimationState()
        {
            if (!animator.isActiveAndEnabled)
            {
                return;
            }

            animator.ResetTrigger(Fail);
            animator.ResetTrigger(Win);
            animator.ResetTrigger(Fail2);
            animator.ResetTrigger(Win2);
        }

        private void StartASync()
        {
            cts = new System.Threading.CancellationTokenSource();
        }

        /// <summary>
        /// The null check makes repeated Hide calls do nothing; afterwards cts stays null until
        /// Show or the next Win or Fail creates one.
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
