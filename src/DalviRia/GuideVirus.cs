/*
 * Declares a UGuiForm in which each lifecycle override simply forwards to the base implementation,
 * so all of its behaviour is whatever UGuiForm itself does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class GuideVirus : UGuiForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
        }
    }
}
