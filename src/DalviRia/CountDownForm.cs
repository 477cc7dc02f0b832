/*
 * Shows the pause countdown. OnOpen registers SetCountdown with GameEntry.CD, passing the pause
 * time converted to milliseconds and 1000. It keeps the returned id so that OnClose can remove the
 * same entry.
 */
using DalviRia.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class CountDownForm : UGuiForm
    {

        public Text Timer;
        public ParticleSystem particle;

        private long countdownId;
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            countdownId =  GameEntry.CD.AddCDer((long)(GameDate.PauseTime * 1000), SetCountdown, 1000);
        }


        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            GameEntry.CD.RemoveCDer(countdownId);
        }

        private void SetCountdown(long leftTime)
        {
            // Remaining milliseconds are rounded up to whole seconds: 2500 shows 3, 1000 shows 1
            // and 0 shows 0.
            Timer.text = Math.Ceiling(leftTime / 1000f).ToString();
            particle.Play();

            //播放音效
            if(leftTime >= 1)   //最后个数声怪怪的
            {
                GameEntry.Sound.PlaySound(SoundId.Countdown);
            }
        }
    }
}
