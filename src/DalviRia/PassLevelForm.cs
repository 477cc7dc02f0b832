/*
 * Shows the end-of-level result from a PassLevelData: on open it fills the score and coin labels,
 * plays a star-rated Spine animation, and either grants random rewards on a pass or shows the
 * next-level button on a failure. Button and animation handlers are attached after the info is set
 * up and removed on close, so reopening the form does not stack them.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using Spine.Unity;
using Spine;

namespace DalviRia
{
    /// <summary>
    /// 关卡通关/失败界面
    /// </summary>
    public class PassLevelForm : UGuiForm
    {
        public Button NextLevelBtn;
        public Button MainMenuBtn;
        public Button ShareBtn;
        public Button ThemeBtn;
        public Button RankBtn;
        public Text ScoreText;
        public Text CoinText;
        public Text TextPassDescribe;
        public SkeletonGraphic VictorySpine;
        public GameObject Reward;
        public Text RewardCoinSumText;
        public Text RewardDiamondSumText;
        public Image RewardPropImage;
        public Text RewardPropSumText;

        private PassLevelData data;

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            data = userData as PassLevelData;
            InitInfo();
            RegisterBtn();
            GameEntry.Sound.PlaySound(SoundId.VectoryUI);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
        }

        private void RegisterBtn()
        {
            NextLevelBtn.AddClickListener(OnNestBtnClick);
            MainMenuBtn.AddClickListener(OnMainMenuBtnClick);
            ShareBtn.AddClickListener(OnShareBtnClick);
            ThemeBtn.AddClickListener(OnThemeBtnClick);
            RankBtn.AddClickListener(OnRankBtnClick);
            // The handler also runs whenever the stand animation it sets finishes, so the stand
            // clip keeps replaying until the form closes.
            VictorySpine.AnimationState.Complete += SpineAnimationChange;
        }

        private void UnRegisterBtn()
        {
            NextLevelBtn.onClick.RemoveAllListeners();
            MainMenuBtn.onClick.RemoveAllListeners();
            ShareBtn.onClick.RemoveAllListeners();
            ThemeBtn.onClick.RemoveAllListeners();
            RankBtn.onClick.RemoveAllListeners();
            VictorySpine.AnimationState.Complete -= SpineAnimationChange;
        }

        private void InitInfo()
        {
            CoinText.text = GameEntry.Coin.GetCoinStr();
            // The total is shown before the pass branch clears it, so the label keeps the final
            // score.
            ScoreText.text = GameEntry.Score.TotalScore.ToString();
            // The clip name comes from the star count; for example, CurrStar 3 plays 03_start
            // without looping.
            VictorySpine.AnimationState.SetAnimation(0, string.Format("0{0}_start", LevelDate.CurrStar), false);
            if (data.IsPass)
            {
                //通过
                Reward.SetActive(true);
                RewardInfo();
                NextLevelBtn.gameObject.SetActive(false);
                GameEntry.Score.ClearTotalScore();
                GameDate.IsOpenChoseLevelForm = true;
            }
            else
            {
                //失败
                Reward.SetActive(false);
                GameDate.IsOpenChoseLevelForm = false;
                NextLevelBtn.gameObject.SetActive(true);
            }
        }

        private void RewardInfo()
        {
            //金币
            int coin = UnityEngine.Random.Range(100, 500);
            // Integer Random.Range excludes its maximum, so coins range from 100 to 499 and the
            // diamond reward below ranges from 10 to 19.
            RewardCoinSumText.text = "X" + coin.ToString();
            GameEntry.Coin.AddCoin(coin);

            //钻石
            int diamond = UnityEngine.Random.Range(10, 20);
            RewardDiamondSumText.text = "X" + diamond.ToString();
            GameEntry.Diamond.UpdateDiamond(diamond);

            //道具
            int propId = UnityEngine.Random.Range(1001, 1006);//1006 、没有护盾
            // propId is 1001 to 1005; its PropType name doubles as the icon file name under
            // UI/Icon, and one of that prop is granted.
            RewardPropImage.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetTexture("UI/Icon/" + ((PropType)propId).ToString()));
            RewardPropSumText.text = "X1";
            GameEntry.Props.BuyProp((PropType)propId, 1);
        }

        private void SpineAnimationChange(TrackEntry trackEntry)
        {
            // Swaps to the matching stand clip, for example 03_stand after 03_start.
            VictorySpine.AnimationState.SetAnimation(0, string.Format("0{0}_stand", LevelDate.CurrStar), false);
        }

        private void OnNestBtnClick()
        {
            // This button is shown only after a failure; it closes this form and then broadcasts
            // the NextLevel message.
            GameEntry.UI.CloseUIForm(UIForm);
            GameEntry.SimpleEvent.SendMsg("NextLevel");
        }

        private void OnMainMenuBtnClick()
        {
            // The form is closed first, then EndGame is called on the current procedure cast to
            // ProcedureGame.
            GameEntry.UI.CloseUIForm(UIForm);
            //关卡失败都退到主菜单
            (GameEntry.Procedure.CurrentProcedure as ProcedureGame).EndGame();
        }

        private void OnShareBtnClick()
        {

        }

        private void OnThemeBtnClick()
        {

        }

        private void OnRankBtnClick()
        {
            // Opens the rank form on top without closing this one.
            GameEntry.UI.OpenUIForm(UIType.RankForm,false);
        }
    }
}
