/*
 * Shop window with tabbed scroll views: a diamond page unlocked by watching shop videos, a coin
 * page paid in diamonds, and a prop page paid in diamonds or coins. Each item is rendered from a
 * DRShopInfo row whose id is the page base (101, 201 or 301) plus the item index. Opening sends
 * Stop, and closing through BtnClose sends Continue with false. userData picks the tab shown.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace DalviRia
{
    public class ShopForm : UGuiForm
    {
        public Transform BtnParent;
        public Transform SVParent;
        public Button BtnClose;

        /// <summary>
        /// Shop data table, fetched once in OnInit and read by every item renderer.
        /// </summary>
        private GameFramework.DataTable.IDataTable<DRShopInfo> dtShop;


        /// <summary>
        /// Toggles and scroll views are collected by child order, so toggle i shows svList[i]; both
        /// parents need their children in matching order.
        /// </summary>
        private List<Toggle> toogleList;
        private List<ScrollView> svList;
        private int openIndex;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);


            dtShop = GameEntry.DataTable.GetDataTable<DRShopInfo>();

            int toggleNum = BtnParent.childCount;
            toogleList = new List<Toggle>();
            for (int i = 0; i < toggleNum; i++)
            {
                toogleList.Add(BtnParent.GetChild(i).GetComponent<Toggle>());
            }
            int svNum = SVParent.childCount;
            svList = new List<ScrollView>();
            for (int i = 0; i < svNum; i++)
            {
                svList.Add(SVParent.GetChild(i).gameObject.GetComponent<ScrollView>());
            }
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a boxed int tab index; any other type makes this unboxing cast
            // throw.
            openIndex = (int)userData;
            ToggleIsOn(openIndex);
            ChangeSV(true, openIndex);
            RegisterBtn();
            GameEntry.SimpleEvent.SendMsg(EventKeyword.Stop);

            // Item counts are fixed here: 5 diamond rows (101-105), 3 coin rows (201-203) and 5
            // prop rows (301-305), and these ids must exist in the table. svList[0] gets no
            // renderer here.
            svList[1].numItems = 5;
            svList[1].onItemRender.AddListener(DiamondItemRender);
            svList[2].numItems = 3;
            svList[2].onItemRender.AddListener(CoinItemRender);
            svList[3].numItems = 5;
            svList[3].onItemRender.AddListener(PropItemRender);
        }
        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);



        }
        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
            // Renderers are removed one by one so that OnOpen can add them again without
            // duplicates.
            svList[1].onItemRender.RemoveListener(DiamondItemRender);
            svList[2].onItemRender.RemoveListener(CoinItemRender);
            svList[3].onItemRender.RemoveListener(PropItemRender);
        }

        #region 按钮注册

        private void RegisterBtn()
        {
            UIExtension.AddClickListener(BtnClose, CloseForm);
            for (int i = 0; i < toogleList.Count; i++)
            {
                // Each toggle passes its own index i to ChangeSV; UnRegisterBtn clears these
                // through onValueChanged.
                UIExtension.AddClickListener(toogleList[i], ChangeSV, i);
            }

        }

        private void UnRegisterBtn()
        {
            BtnClose.onClick.RemoveAllListeners();
            for (int i = 0; i < toogleList.Count; i++)
            {
                toogleList[i].onValueChanged.RemoveAllListeners();
            }
        }
        #endregion

        #region 钻石商店
        /// <summary>
        /// In a diamond row, CurrencySum is the number of shop videos needed to unlock it, not a
        /// price. A CurrencySum of 0 hides the requirement text. Otherwise the row unlocks once
        /// today's view count reaches it; e.g. 3 required with 2 watched keeps the locked button
        /// showing.
        /// </summary>
        private void DiamondItemRender(int index, Transform transform)
        {
            Image diamondImg = transform.Find("DiamondImg").GetComponent<Image>();
            Text diamondSumText = transform.Find("DiamondSumText").GetComponent<Text>();
            Text moneyText = transform.Find("MoneyText").GetComponent<Text>();
            Button videoBtn = transform.Find("videoBtn").GetComponent<Button>();
            Button videoLockBtn = transform.Find("videoLockBtn").GetComponent<Button>();

            DRShopInfo drShop = dtShop.GetDataRow(101 + index);

            diamondSumText.text = "X" + drShop.PropsSum.ToString();
            if (drShop.CurrencySum == 0)
            {
                moneyText.gameObject.SetActive(false);
            }
            else
            {
                moneyText.gameObject.SetActive(true);
                moneyText.text = string.Format("观看商店视频满{0}次，可解锁", drShop.CurrencySum);
            }

            if (GameEntry.Video.TodayShopVideoLookSum >= drShop.CurrencySum)
            {
                videoBtn.gameObject.SetActive(true);
                videoLockBtn.gameObject.SetActive(false);
                moneyText.text = "已解锁";
            }
            else
            {
                videoBtn.gameObject.SetActive(false);
                videoLockBtn.gameObject.SetActive(true);
                videoLockBtn.enabled = false;
            }

            videoBtn.transform.localScale = Vector3.one;
            // Rows are re-rendered (RefreshList runs after each purchase), so old listeners are
            // cleared first; otherwise one click would start several videos.
            videoBtn.onClick.RemoveAllListeners();
            UIExtension.AddClickListener(videoBtn, BuyDiamond, drShop.PropsSum, drShop.CurrencySum);

        }
        void BuyDiamond(int diamondSum, float price)
        {
            // Both numbers travel through PullVideo as one "sum_price" string payload, e.g. 50 and
            // 3 become "50_3", which BuyDiamondSuccess splits on the underscore.
            GameEntry.Video.PullVideo(VideoType.Shop,  BuyDiamondSuccess, string.Format("{0}_{1}", diamondSum, price), BuyFail);
        }
        void BuyDiamondSuccess(object obj)
        {
            // The view count goes up before RefreshList, so rows whose requirement is now met
            // render as unlocked.
            GameEntry.Video.TodayShopVideoLookSum++;
            string[] data = ((string)obj).Split('_');
            int diamondSum = int.Parse(data[0]);
            float price = float.Parse(data[1]);
            SoundExtension.PlaySound(GameEntry.Sound, SoundId.GetGold);
            GameEntry.Diamond.UpdateDiamond(diamondSum);
            UIExtension.OpenNormalTip(GameEntry.UI, string.Format("观看视频成功，获得{0}颗钻石!", diamondSum));
            svList[1].RefreshList();
            GameEntry.Task.CompleteTask((int)TaskType.ReCharge);
        }
        #endregion

        #region  金币商店
        /// <summary>
        /// Coin rows offer PropsSum coins for CurrencySum diamonds. The listener is reset on each
        /// render for the same reason as in DiamondItemRender.
        /// </summary>
        private void CoinItemRender(int index, Transform transform)
        {
            Image coinImg = transform.Find("CoinImg").GetComponent<Image>();
            Text coinSumText = transform.Find("CoinSumText").GetComponent<Text>();
            Text moneyText = transform.Find("MoneyText").GetComponent<Text>();
            Button buyBtn = transform.Find("BuyBtn").GetComponent<Button>();

            DRShopInfo drShop = dtShop.GetDataRow(201 + index);

            coinSumText.text = "X" + drShop.PropsSum.ToString();
            moneyText.text = string.Format("钻石:{0}", drShop.CurrencySum);

            buyBtn.onClick.RemoveAllListeners();
            UIExtension.AddClickListener(buyBtn, BuyCoin, drShop.PropsSum, drShop.CurrencySum);
        }
        void BuyCoin(int coinSum, float diamondSum)
        {
            // The result of UseDiamond decides success; false shows the generic failure tip.
            if (GameEntry.Diamond.UseDiamond((int)diamondSum))
            {
                GameEntry.Coin.AddCoin(coinSum,true, SoundId.GetGold);
                UIExtension.OpenNormalTip(GameEntry.UI, string.Format("购买{0}金币成功！消耗{1}钻石！", coinSum, diamondSum));
            }
            else
            {
                BuyFail();
            }
        }
        #endregion

        #region  道具商店
        /// <summary>
        /// Prop name, description and icon come from GameEntry.Props, keyed by PropsId cast to
        /// PropType. The icon path uses the enum formatted as text, i.e. UI/Icon/ followed by that
        /// value.
        /// </summary>
        private void PropItemRender(int index, Transform transform)
        {

            Image propImg = transform.Find("PropImg").GetComponent<Image>();
            Text propName = transform.Find("PropNameAndSumText").GetComponent<Text>();
            Text propDecribe = transform.Find("PropDescribeText").GetComponent<Text>();
            Button buyBtn = transform.Find("BuyBtn").GetComponent<Button>();
            Text currencyText = transform.Find("Currency").GetComponent<Text>();

            Text price = transform.Find("NeedCurrencySum").GetComponent<Text>();

            DRShopInfo drShop = dtShop.GetDataRow(301 + index);

            propName.text = string.Format("{0} X {1}", GameEntry.Props.GetPropsName((PropType)drShop.PropsId), drShop.PropsSum);
            propDecribe.text = GameEntry.Props.GetPropsDescription((PropType)drShop.PropsId);
            propImg.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetTexture(string.Format("UI/Icon/{0}", (PropType)drShop.PropsId)));
            propImg.SetNativeSize();

            // Only the Diamond and Coin currency ids set a label; any other id leaves the previous
            // label text.
            if (drShop.CurrencyId == (int)PropType.Diamond)
            {
                currencyText.text = "钻石";
            }
            else if (drShop.CurrencyId == (int)PropType.Coin)
            {
                currencyText.text = "金币";
            }
            price.text = drShop.CurrencySum.ToString();

            buyBtn.onClick.RemoveAllListeners();
            UIExtension.AddClickListener(buyBtn, BuyProp, drShop);
        }

        /// <summary>
        /// Charges diamonds when CurrencyId is Diamond and coins for every other id, and grants the
        /// prop only if the charge succeeds.
        /// </summary>
        void BuyProp(DRShopInfo drShop)
        {
            if (drShop.CurrencyId == (int)PropType.Diamond)
            {
                if (GameEntry.Diamond.UseDiamond((int)drShop.CurrencySum))
                {
                    GameEntry.Props.BuyProp(drShop.PropsId, drShop.PropsSum);
                }
            }
            else
            {
                if (GameEntry.Coin.UseCoin((int)drShop.CurrencySum))
                {
                    GameEntry.Props.BuyProp(drShop.PropsId, drShop.PropsSum);
                }
            }
        }
        #endregion
        void BuyFail()
        {
            UIExtension.OpenNormalTip(GameEntry.UI, "购买失败！");
        }

        /// <summary>
        /// Turns on only the toggle at index; an index outside the list turns them all off.
        /// </summary>
        private void ToggleIsOn(int index)
        {
            for (int i = 0; i < toogleList.Count; i++)
            {
                if (i == index)
                {
                    toogleList[i].isOn = true;
                }
                else
                {
                    toogleList[i].isOn = false;
                }
            }
        }

        private void CloseForm()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            GameEntry.SimpleEvent.SendMsg(EventKeyword.Continue, false);
        }

        /// <summary>
        /// Activates only the scroll view at index and hides the rest.
        /// </summary>
        private void ChangeSV(bool isCheck, int index)
        {
            for (int i = 0; i < svList.Count; i++)
            {
                if (i == index)
                {
                    svList[i].gameObject.SetActive(true);
                }
                else
                {
                    svList[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
