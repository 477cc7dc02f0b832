/*
 * Shows a health-change number that drifts up and fades out. OnOpen places the text 20 units above
 * the given world position and colors and formats it by sign. It then tweens the text up 60 units
 * and to full transparency over 2 seconds, closing the form when the fade ends. WindBloodFormData
 * is a read-only carrier for that position and value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    class WindBloodFormData
    {
        private Vector3 pos;
        private int value;

        public WindBloodFormData(Vector3 pos, int value)
        {
            this.pos = pos;
            this.value = value;
        }

        public Vector3 Pos => pos;

        public int Value => value;

        public void Clear()
        {

        }
    }


    class WindBloodForm : UGuiForm
    {
        private WindBloodFormData data;
        private RectTransform rect;
        public Text text;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            rect = GetComponent<RectTransform>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            data = userData as WindBloodFormData;

            text.transform.position = data.Pos + new Vector3(0, 20, 0);

            // Only positive values get the green "+" form, so 5 shows "+5". Zero and negative
            // values go red as they are, so -3 shows "-3" and 0 shows "0".
            if (data.Value > 0)
            {
                text.color = Color.green;
                text.text = string.Format("+{0}", data.Value);
            }
            else
            {
                text.color = Color.red;
                text.text = data.Value.ToString();
            }

            text.transform.DOMoveY(text.transform.position.y + 60, 2);

            text.DOFade(0, 2).OnComplete(() => {

                GameEntry.UI.CloseUIForm(UIForm); });

        }
    }
}
