/*
 * Shows a prize the player has won. OnOpen reads a GetRewardData payload to fill in the name, icon
 * and count, and the confirm button closes the form. OnClose removes the button's listeners, so
 * each open adds exactly one handler again.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalviRia
{
    public class GetRewardForm : UGuiForm
    {
        public SkeletonGraphic RibbonSkeletonGraphic;
        public Text RewardNameText;                  /// 奖励信息
        public Image RewardImg;                      
        public Text RewardNumText;
        public Button ConfirmBtn;                    /// 确认按钮

        GetRewardData rewardData;                    /// 抽奖数据

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a GetRewardData; with any other type the cast yields null and the
            // lines below throw.
            rewardData = userData as GetRewardData;

            /// 初始化UI
            RewardNameText.text = string.Format("恭喜抽中:{0}", rewardData.RewardName);
            // The sprite is loaded synchronously from the name built from PropTypeName, so the
            // icon is already set when OnOpen returns.
            RewardImg.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetPropImgTextureName(rewardData.PropTypeName));
            // A RewardNum of 3 shows as "X3".
            RewardNumText.text = string.Format("X{0}", rewardData.RewardNum);

            /// 确认按钮
            ConfirmBtn.AddClickListener(OnConfirmBtnClick, true);
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData )
        {
            base.OnClose(isShutdown, userData);
            ConfirmBtn.onClick.RemoveAllListeners();
        }

        private void OnConfirmBtnClick()
        {
            /// 关闭UI
            GameEntry.UI.CloseUIForm(UIForm);
        } 
    }
}
