/*
 * Shows a starter pack read from data table row 1 and lets the player buy it. On open, every child
 * of NovicePackItemTran is collected, the pack description becomes the title, and ShowUI fills
 * each child's label and amount according to the child's position. Buying opens a yes/no prompt
 * that shows PackPrice; confirming goes straight to OnPaymentSuccessfulCallback, which grants
 * coins and same-color-elimination props from the same row. Listeners and the collected child list
 * are set up in OnOpen and torn down in OnClose, so each open starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class NovicePackForm : UGuiForm
    {
        public Button CloseBtn;
        public Text TitleText;
        public Transform NovicePackItemTran;
        public Button BuyBtn;
        
        /// <summary>
        /// Refilled from NovicePackItemTran's children on every open and emptied on close; without
        /// the clear in OnClose, a second open would hold each child twice.
        /// </summary>
        private List<GameObject> novicePackItemList = new List<GameObject>();
        /// <summary>
        /// Set in OnOpen and read again by the buy handlers, so the price asked and the rewards
        /// granted come from the row shown on screen.
        /// </summary>
        private DRNovicePack currentNovicePack;
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CloseBtn.AddClickListener(OnCloseBtnClick);
            BuyBtn.AddClickListener(OnBuyBtnClick);
            for (int i = 0; i < NovicePackItemTran.childCount; i++)
            {
                GameObject packItem = NovicePackItemTran.GetChild(i).gameObject;
                novicePackItemList.Add(packItem);
            }

            currentNovicePack = GetNovicePack(1);
            TitleText.text = currentNovicePack.Description;
            // Child i is treated as NovicePackType value i, so the child order must follow the
            // enum; a child whose index matches no case keeps its old texts.
            for (int i = 0; i < novicePackItemList.Count; i++)
            {
                // Each item must contain IconImg/IconText and PackNumBg/PackNum; otherwise Find
                // returns null and the GetComponent call throws.
                Text iconText = novicePackItemList[i].transform.Find("IconImg/IconText").GetComponent<Text>();
                Text packNumText = novicePackItemList[i].transform.Find("PackNumBg/PackNum").GetComponent<Text>();
                ShowUI(iconText,packNumText,(NovicePackType)i,currentNovicePack);
            }
            
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            CloseBtn.onClick.RemoveAllListeners();
            BuyBtn.onClick.RemoveAllListeners();
            novicePackItemList.Clear();
        }

        private DRNovicePack GetNovicePack(int id)
        {
            // Returns the row with this id from the DRNovicePack table.
            return GameEntry.DataTable.GetDataTable<DRNovicePack>().GetDataRow(id);
        }

        private void ShowUI(Text iconText, Text packNumText, NovicePackType novicePackType, DRNovicePack dRNovicePack)
        {
            switch (novicePackType)
            {
                case NovicePackType.Coin:
                    iconText.text = "金币";
                    packNumText.text = dRNovicePack.Coin.ToString();
                    break;
                case NovicePackType.SpecificMedicine:
                    iconText.text = "特效药";
                    packNumText.text = dRNovicePack.SpecificMedicine.ToString();
                    break;
                case NovicePackType.TurntableCard:
                    iconText.text = "转盘卡";
                    packNumText.text = dRNovicePack.TurntableCard.ToString();
                    break;
                case NovicePackType.GunCard:
                    iconText.text = "炮位卡";
                    packNumText.text = dRNovicePack.GunCard.ToString();
                    break;
                case NovicePackType.SameColorElimination:
                    iconText.text = "同色消除";
                    packNumText.text = dRNovicePack.SameColorElimination.ToString();
                    break;
            }
        }

        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(this.UIForm);
        }
        private void OnBuyBtnClick()
        {
            ChoseTipData data = new ChoseTipData();
            data.Content = string.Format("是否花费{0}元购买礼包？", currentNovicePack.PackPrice);
            data.Type = ChoseTipType.YesNo;
            data.Lcontent = "";
            data.Rcontent = "";
            // The left choice runs CancelBuy and the right choice runs ConfirmBuy.
            data.Lfunc = CancelBuy;
            data.Rfunc = ConfirmBuy;
            data.isNeedTitle = false;
            GameEntry.UI.OpenChoseTip(data);
        }

        private void CancelBuy()
        {
            
        }

        private void ConfirmBuy()
        {
            OnPaymentSuccessfulCallback();
        }

        private void OnPaymentSuccessfulCallback()
        {
            // Adds the row's Coin amount with the flag set to true and the GetGold sound; the next
            // call adds the row's SameColorElimination count through BuyProp.
            GameEntry.Coin.AddCoin(currentNovicePack.Coin,true,SoundId.GetGold);
            GameEntry.Props.BuyProp(PropType.SameColorElimination,currentNovicePack.SameColorElimination);
        }
    }
}
