/*
 * Floats a text tip upward from a given spot and then closes itself. OnOpen places the text at
 * BornPos, and a DOTween sequence raises it 100 local units over Duration, waits half that time
 * and closes the form. OnClose kills the sequence, so a tip closed early does not run the close
 * callback later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class NormalTipData
    {
        public MoveType moveType;
        public string Describe;
        public Vector3 BornPos;
        public float Duration;
        public float Distacne;
    }

    public class NormalTipForm : UGuiForm
    {
        public Text text;
        private NormalTipData data;

        Sequence sequence;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            data = userData as NormalTipData;

            text.transform.localPosition = data.BornPos;
            // A zero Duration falls back to 1 second and is written back into the caller's data
            // object. With Duration 2 the tip rises for 2 s, holds for 1 s and closes at 3 s.
            if (data.Duration == 0)
            {
                data.Duration = 1.0f;
            }
            text.text = data.Describe;

            sequence = DOTween.Sequence();
            sequence.Append(text.transform.DOLocalMoveY((data.BornPos.y + 100), data.Duration));
            sequence.AppendInterval(data.Duration * 0.5f).AppendCallback(() => {
                
                GameEntry.UI.CloseUIForm(UIForm);
            });

        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            sequence.Kill();
        }
    }
}
