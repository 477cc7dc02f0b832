/*
 * Runs the in-game prop bar. Button i stands for PropType 1001+i and shows that prop's stock in
 * its "sum" text, with a "mask" child covering it when it is unusable. The buttons stay locked
 * from opening until a "StartGame" message arrives. They are locked again on "Victory", "Fail" or
 * close, and refreshed on "BuyProp". A separate "BtnCanUse" message switches the buttons' enabled
 * flag on or off as a whole.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DalviRia
{
    public class GamePropForm : UGuiForm
    {
        public Button CloseBtn;
        public Button ShopBtn;
        /// <summary>
        /// List order fixes the prop type: index 0 is PropType 1001, index 1 is 1002, and so on.
        /// Each button needs "sum" (Text) and "mask" children.
        /// </summary>
        public List<Button> PropBtnList;
        /// <summary>
        /// InitPropInfo fills the counts and may unlock stocked props, and the following
        /// BtnEffective(false) then locks everything until "StartGame".
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            InitPropInfo();
            BtnEffective(false);
            RegisterBtn();
            RegisterEvent();
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            EndGame();
            UnRegisterBtn();
            UnRegisterEvent();
        }

        /// <summary>
        /// "BtnCanUse" is the only handler registered with AddMsg, and it receives a payload
        /// object.
        /// </summary>
        void RegisterEvent()
        {
            GameEntry.SimpleEvent.AddSingleMsg("BuyProp", BuyProp);
            GameEntry.SimpleEvent.AddSingleMsg("StartGame", StartGame);
            GameEntry.SimpleEvent.AddSingleMsg("Victory", Victory);
            GameEntry.SimpleEvent.AddSingleMsg("Fail", Fail);

            GameEntry.SimpleEvent.AddMsg("BtnCanUse", BtnCanUse);
        }

        void UnRegisterEvent()
        {
            GameEntry.SimpleEvent.RemoveAllMsg("BuyProp", BuyProp);
            GameEntry.SimpleEvent.RemoveMsg("StartGame", StartGame);
            GameEntry.SimpleEvent.RemoveMsg("Victory", Victory);
            GameEntry.SimpleEvent.RemoveMsg("Fail", Fail);

            GameEntry.SimpleEvent.RemoveAllMsg("BtnCanUse", BtnCanUse);
        }

        /// <summary>
        /// The payload must be a boxed bool or the unboxing cast throws. This sets the components'
        /// enabled flag, separate from the interactable flag that BtnEffective and InitPropInfo
        /// manage, so both flags must allow it before a button can be clicked.
        /// </summary>
        void BtnCanUse(object obj)
        {
            bool isCanUse = (bool)obj;
            ShopBtn.enabled = isCanUse;
            CloseBtn.enabled = isCanUse;
            for (int i = 0; i < PropBtnList.Count; i++)
            {
                PropBtnList[i].enabled = isCanUse;
            }
        }

        private void RegisterBtn()
        {
            for (int i = 0; i < PropBtnList.Count; i++)
            {
                // Passes the button's index and its prop type to OnClickProp; for example, i = 2
                // gives PropType 1003.
                PropBtnList[i].AddClickListener(OnClickProp, i, (PropType)(i + 1001));
            }
            CloseBtn.AddClickListener(OnCloseClick);
            ShopBtn.AddClickListener(OnShopBtnClick);
        }

        private void UnRegisterBtn()
        {
            for (int i = 0; i < PropBtnList.Count; i++)
            {
                PropBtnList[i].onClick.RemoveAllListeners();
            }
            CloseBtn.onClick.RemoveAllListeners();
            ShopBtn.onClick.RemoveAllListeners();
        }

        void Victory()
        {
            EndGame();
        }

        void Fail()
        {
            EndGame();
        }

        void StartGame()
        {
            BtnEffective(true);
        }

        void EndGame()
        {
            BtnEffective(false);
        }

        void BuyProp()
        {
            InitPropInfo();
        }
        /// <summary>
        /// With false, the shop and every prop button are locked and masked. With true, the shop
        /// unlocks and InitPropInfo decides each prop button from its stock, so empty props stay
        /// locked. CloseBtn is not touched in either case.
        /// </summary>
        void BtnEffective(bool b)
        {
            ShopBtn.interactable = b;
            if (!b)
            {
                for (int i = 0; i < PropBtnList.Count; i++)
                {
                    PropBtnList[i].interactable = b;
                    PropBtnList[i].transform.Find("mask").gameObject.SetActive(!b);
                }
            }
            else
            {
                InitPropInfo();
            }
        }
        /// <summary>
        /// A stock of 0 or less makes the button non-interactable and shows its mask; any positive
        /// stock unlocks it and hides the mask.
        /// </summary>
        void InitPropInfo()
        {
            for (int i = 0; i < PropBtnList.Count; i++)
            {
                var sumText = PropBtnList[i].transform.Find("sum").GetComponent<Text>();
                int num = GameEntry.Props.GetPropNum((PropType)(i + 1001));
                sumText.text = num.ToString();
                if (num <= 0)
                {
                    PropBtnList[i].interactable = false;
                    PropBtnList[i].transform.Find("mask").gameObject.SetActive(true);
                }
                else
                {
                    PropBtnList[i].interactable = true;
                    PropBtnList[i].transform.Find("mask").gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Uses the prop, then rereads its count from GameEntry.Props into that button's "sum" text
        /// only.
        /// </summary>
        void OnClickProp(int index,  PropType propType)
        {
            GameEntry.Props.UseProp(propType);
            var sumText = PropBtnList[index].transform.Find("sum").GetComponent<Text>();
            sumText.text = GameEntry.Props.GetPropNum(propType).ToString();
        }

        void OnCloseClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }

        /// <summary>
        /// Opens the shop form with userData 1.
        /// </summary>
        void OnShopBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.Shop, 1);
        }
    }
}
