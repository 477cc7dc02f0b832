/*
 * Level-progress popup with close, continue, restart and page buttons, plus a scroll view of
 * levels. OnOpen attaches every button listener and the scroll view's item-render listener, and
 * OnClose removes the same set, so any new button must be added to both places. Continue hands
 * control to the main procedure's StartGame. Restart first asks for confirmation through a yes/no
 * tip whose right choice runs ConfirmReStart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class ProgressChoseForm : UGuiForm
    {
        public Button CloseBtn;
        public Button ContinueBtn;
        public Button ReStartBtn;
        public ScrollView LevelScrollView;
        public Button ProviousBtn;
        public Button NestBtn;
        private Dictionary<int, int> progressDic = new Dictionary<int, int>();

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterBtn();
            // The scroll view calls OnItemRender with each item's index and transform as it draws
            // that item.
            LevelScrollView.onItemRender.AddListener(OnItemRender);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn(); 
            // Removes the same delegate added in OnOpen, so reopening does not render items
            // through two listeners.
            LevelScrollView.onItemRender.RemoveListener(OnItemRender);
        }

        #region 按钮点击

        private void RegisterBtn()
        {
            CloseBtn.AddClickListener(OnCloseBtnClick);
            ContinueBtn.AddClickListener(OnContinueBtnClick);
            ReStartBtn.AddClickListener(OnReStartBtnClick);
            ProviousBtn.AddClickListener(OnProviousBtnClick);
            NestBtn.AddClickListener(OnNestBtnClick);
        }

        private void UnRegisterBtn()
        {
            CloseBtn.onClick.RemoveAllListeners();
            ContinueBtn.onClick.RemoveAllListeners();
            ReStartBtn.onClick.RemoveAllListeners();
            ProviousBtn.onClick.RemoveAllListeners();
            NestBtn.onClick.RemoveAllListeners();
        }
            
        #endregion

        private void OnItemRender(int index, Transform tran)
        {
            // Each item needs children named LevelNumText and StarImg1 to StarImg3; if one is
            // absent, Find returns null and the lookup throws.
            Text levelNumText = tran.Find("LevelNumText").GetComponent<Text>();
            GameObject starImg1 = tran.Find("StarImg1").gameObject;
            GameObject starImg2 = tran.Find("StarImg2").gameObject;
            GameObject starImg3 = tran.Find("StarImg3").gameObject;
        }

        private void OnProviousBtnClick()
        {
            
        }
        
        private void OnNestBtnClick()
        {
            
        }
        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(this.UIForm);
        }

        /// <summary>
        /// Casts the current procedure to ProcedureMain; if another procedure is running, the cast
        /// yields null and the call throws.
        /// </summary>
        private void OnContinueBtnClick()
        {
            (GameEntry.Procedure.CurrentProcedure as ProcedureMain).StartGame();
        }

        private void OnReStartBtnClick()
        {
            ChoseTipData data = new ChoseTipData();
            data.Content = "重新开始会覆盖你的游戏进度，仍然要选择重新开始吗？";
            data.Type = ChoseTipType.YesNo;
            data.Lcontent = "";
            data.Rcontent = "";
            // The left choice runs CancelReStart and the right choice runs ConfirmReStart.
            data.Lfunc = CancelReStart;
            data.Rfunc = ConfirmReStart;
            data.isNeedTitle = false;
            GameEntry.UI.OpenChoseTip(data);
        }

        private void CancelReStart()
        {
            
        }

        private void ConfirmReStart()
        {
            
        }
    }
}
