/*
 * Drives one buff shop entry. Awake finds its child widgets by path, and UpdateItemUI fills them
 * from a DRBuffStore row and keeps that row. The buy button opens a yes/no confirmation tip. The
 * click listener added in Start is removed again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class BuffStoreItemForm : MonoBehaviour
    {
        private Image iconImg;
        private Text descriptionText;
        private Button buyBtn;
        private Text buyPriceText;

        private DRBuffStore currentDRBuffStore;

        private void Awake()
        {
            // These paths must match the child names under this object exactly; a missing child
            // makes Find return null and GetComponent throw.
            iconImg = transform.Find("IconImg").GetComponent<Image>();
            descriptionText = transform.Find("DescriptionText").GetComponent<Text>();
            buyBtn = transform.Find("BuyBtn").GetComponent<Button>();
            buyPriceText = transform.Find("BuyBtn/BuyPriceText").GetComponent<Text>();
        }

        private void Start()
        {
            buyBtn.AddClickListener(OnBuyBtnClick,true);
        }

        private void OnDestroy()
        {
            buyBtn.onClick.RemoveAllListeners();
        }

        public void UpdateItemUI(DRBuffStore drBuffStore)
        {
            currentDRBuffStore = drBuffStore;

            descriptionText.text = drBuffStore.BuffDescription;
            // A BuffPrice of 50 shows on the button as "50金币购买".
            buyPriceText.text = string.Format("{0}金币购买",drBuffStore.BuffPrice);
        }

        private void OnBuyBtnClick()
        {
            ChoseTipData data = new ChoseTipData();
            data.Content = "确定购买？";
            data.Type = ChoseTipType.YesNo;
            data.Lcontent = "";
            data.Rcontent = "";
            // The tip's left choice calls Cancel and its right choice calls Confirm.
            data.Lfunc = Cancel;
            data.Rfunc = Confirm;
            data.isNeedTitle = true;
            GameEntry.UI.OpenChoseTip(data);
        }



        private void Cancel()
        {
        }

        private void Confirm()
        {
        }
    }
}
