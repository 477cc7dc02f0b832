/*
 * Shows a health bar that follows a Ball. Opening with a Ball places the bar at the ball's UI
 * position and resets it to full. Every update moves it with the ball, and ReduceHp lowers the
 * slider and closes the form once health reaches zero or below.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class HPForm : UGuiForm
    {
        /// <summary>
        /// The maximum health, copied to the slider's maxValue once in OnInit and used to refill
        /// health on each open.
        /// </summary>
        int TotleHp = 30;
        int currentHp = 30;
        Ball follower;
        
        public Slider HpSlider;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            HpSlider.maxValue = TotleHp;
        } 

        public override void OnOpen(object userData)
        { 
            base.OnOpen(userData);
            // With null userData the form opens without repositioning or resetting its health.
            if (userData == null)
                return;
            // The `as` cast leaves follower null for anything other than a Ball, and the next line
            // then throws.
            follower = userData as Ball;
            transform.localPosition = GameEntry.Map.WorldToUIPos(follower.CachedTransform.position);
            currentHp = TotleHp;
            HpSlider.value = TotleHp;
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (follower == null) {
                return;
            }      
            transform.localPosition = GameEntry.Map.WorldToUIPos(follower.CachedTransform.position);
        }

        /// <summary>
        /// Starting from 30, two hits of 12 leave 6 and a third hit of 12 gives -6, which closes
        /// the form. There is no clamping here.
        /// </summary>
        public void ReduceHp(int reduceHp)
        {
            currentHp -= reduceHp;
            SetSliderValue();
            if (currentHp <= 0)
            {
                GameEntry.UI.CloseUIForm(UIForm);
            }
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
        }

        void SetSliderValue()
        {
            HpSlider.value = currentHp;
        }
    }
}
