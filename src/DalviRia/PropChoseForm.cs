/*
 * Lets the player pick props before a level: on open it lists five prop types in a scroll view and
 * fills the chosen slots with four distinct random props, which PropSolt drags can later replace.
 * The OK button closes this form and opens the map form.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DalviRia;

namespace DalviRia
{
    public class PropChoseForm :UGuiForm
    {
        /// <summary>
        /// 待选道具位置
        /// </summary>
        public ScrollView ToBeChoseScrollView;

        /// <summary>
        /// 已选道具位置
        /// </summary>
        public Transform ChosenPropFather;

        public Button OkBtn;

        /// <summary>
        /// 拖拖动过程中漂浮的道具图片
        /// </summary>
        public Image FloatImg;

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ToBeChoseScrollView.onItemRender.AddListener(ChoseItemRender);
            OkBtn.AddClickListener(OkBtnClick);
            // Five items render as indices 0 to 4, which ChoseItemRender turns into prop ids 1001
            // to 1005.
            ToBeChoseScrollView.numItems = 5;
            FloatImg.gameObject.SetActive(false);

            //预选道具
            RandomProps();
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            OkBtn.onClick.RemoveAllListeners();
            ToBeChoseScrollView.onItemRender.RemoveListener(ChoseItemRender);
        }

        private void OkBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            GameEntry.UI.OpenUIForm(UIType.MapUIForm, (object)false);
        }

        /// <summary>
        /// 预选道具
        /// </summary>
        private void RandomProps()
        {
            List<int> list = GetRandomNumberList(1001, 1005, 4);
            // The shared list is rebuilt from empty so that it matches the four slots filled
            // below; ChosenPropFather needs at least four children.
            GameEntry.Props.ChosenPropList.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                PropType type = GameEntry.Props.GetPropsType(list[i]);
                ChosenPropFather.GetChild(i).GetComponent<ChosenProp>().SetChosenProp(type);
                GameEntry.Props.ChosenPropList.Add(type);
            }
        }

        private void ChoseItemRender(int index, Transform tran)
        {
            tran.transform.Find("PropImg").GetComponent<Image>();
            Text text = tran.transform.Find("PropNameAndNum").GetComponent<Text>();
            PropSolt propSolt = tran.GetComponent<PropSolt>();

            // Index 0 maps to 1001, so the row order follows the prop id order.
            PropType type = (PropType)(1001 + index);
            text.text = string.Format("{0}:{1}", GameEntry.Props.GetPropsName(type),GameEntry.Props.GetPropNum(type));
            propSolt.PropType = type;
        }

        /// <summary>
        /// Picks getCount values from beginNum to endNum inclusive using a partial Fisher–Yates
        /// shuffle; the values stay distinct only while getCount is at most the size of the range.
        /// </summary>
        List<int> GetRandomNumberList(int beginNum, int endNum, int getCount)
        {
            List<int> getList = new List<int>();
            List<int> randList = new List<int>();

            //生成数组
            for (int i = beginNum; i <= endNum; i++)
            {
                randList.Add(i);
            }

            //产生随机号码
            int length = randList.Count;
            int index = 0;
            int remaining = length;
            int val = 0;
            for (int i = 0; i < getCount; i++)
            {
                index = Random.Range(0, remaining);
                getList.Add(randList[index]);

                //留下未取到的值　
                if (index != remaining - 1)
                {
                    // The picked value is swapped to the end of the live range so it cannot be
                    // drawn again; for example, with 1001 to 1005 and index 1, 1002 is taken and
                    // 1005 moves into its place.
                    val = randList[index];
                    randList[index] = randList[remaining - 1];
                    randList[remaining - 1] = val;
                }

                remaining--;
            }

            return getList;
        }
    }
}
