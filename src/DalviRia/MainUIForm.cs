/*
 * Drives the main menu. It shows coin, diamond and power totals, and a 3D nurse-and-battery model
 * rendered by the map's UI model camera into a RawImage. Its buttons open other forms or start a
 * game. OnOpen registers button listeners and four SimpleEvent messages that refresh the totals
 * and the head image, may pop the sign-in form, then fills the UI and loads the model textures
 * asynchronously. OnClose removes the same listeners and messages, so every open must be matched
 * by a close.
 */
using System;
using UnityGameFramework.Runtime;
using GameFramework.FileSystem;
using GameFramework.Resource;
using GameFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;
using Random = UnityEngine.Random;
using DateTime = System.DateTime;

namespace DalviRia
{
    public class MainUIForm : UGuiForm
    {
        private GameObject initUI;
        public Text CoinText;
        public Text PowText;
        public Text DiamondText;
        public Button PowBtn;
        public Button SettingBtn;
        public Button LeaderBoardBtn;
        public Button TurntableBtn;
        public Button SignInBtn;
        public Button TaskBtn;
        public Button DesignationBtn;
        public Button ClassicModeBtn;
        public Button EndlessModeBtn;
        public Button HandleBookBtn;
        public Button ShopBtn;
        public Button ShareBtn;
        public Button TalentBtn;
        public Animator NurseAni;
        public RawImage NurseImage;
        public Button HeadBtn;
        public Image TitleImg;
        public Image HeadImg;
        public Button TestBtn;
        public Button CoinBtn;
        public Button DiamondBtn;

        /// <summary>
        /// Last sign-in time parsed from settings, and the moment the form opened; these are
        /// compared in IsPopSignForm.
        /// </summary>
        DateTime signTime;
        DateTime today;
        BatteryAnimationCtrl animationCtrl;

        Material nurseMat;
        Material batteryMat;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            initUI = GameObject.Find("UI/UI Form Instances/UIInit");
            if (initUI.activeInHierarchy)
            {
                initUI.SetActive(false);
            }

            // The nurse is centred on the UI model camera, 0.7 lower, keeping its own z. Its scale
            // is divided by the map ratio.
            Vector3 pos = GameEntry.Map.UIModelCamera.transform.position;
            NurseAni.transform.position = new Vector3(pos.x, pos.y - 0.7f, NurseAni.transform.position.z);

            NurseAni.transform.localScale = NurseAni.transform.localScale / (float)GameEntry.Map.ratio;
            animationCtrl = new BatteryAnimationCtrl(NurseAni);
            // The RawImage shows the camera's target texture, which is how the 3D model appears
            // inside the UI.
            NurseImage.texture = GameEntry.Map.UIModelCamera.targetTexture;

            // These are shared materials, so the textures set later in InitUIInfo apply to every
            // renderer that uses them.
            batteryMat = NurseAni.transform.Find("pao").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
            nurseMat = NurseAni.transform.Find("nurse").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
            TestBtn.gameObject.SetActive(false);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterBtn();
            RegisteEvent();
            today = DateTime.Now;
            // The flag is cleared after the check, so the automatic sign-in popup appears at most
            // once until something sets it again.
            if (GameDate.IsNeedSignForm)
            {
                PopSignForm();
            }
            GameDate.IsNeedSignForm = false;
            // InitUIInfo is async and not awaited; the texture loads finish after OnOpen returns.
            InitUIInfo();
            SoundExtension.PlayMusic(GameEntry.Sound, SoundId.MainForm);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
            UnRegisterEvent();
        }

        async void InitUIInfo()
        {
            CoinText.text = GameEntry.Coin.CoinSum.ToString();
            DiamondText.text = GameEntry.Diamond.CurDiamond.ToString();
            PowText.text = GameEntry.Power.CurPower.ToString();

            // The tip reports the recovered amount but shows 50 for anything at or above 50. The
            // counter is cleared either way.
            if (GameDate.PowerUpdateSum>0)
            {
                if (GameDate.PowerUpdateSum >= 50)
                {
                    UIExtension.OpenNormalTip(GameEntry.UI, $"体力恢复50点");
                    GameDate.PowerUpdateSum = 0;
                }
                else
                {
                    UIExtension.OpenNormalTip(GameEntry.UI, $"体力恢复{GameDate.PowerUpdateSum}点");
                    GameDate.PowerUpdateSum = 0;
                }
            }
            animationCtrl.ChangeAnimation(BatteryAnimation.Win);

            // The title image is shown only when the Process setting is above 0.
            if (GameEntry.Setting.GetInt(SettingKey.Process)>0)
            {
                TitleImg.gameObject.SetActive(true);
                TitleImg.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetTitleImgTextureName(GameEntry.UserInfo.UserTitleType.ToString()));
            }
            else
            {
                TitleImg.gameObject.SetActive(false);
            }
             
            // Texture 0 goes to the nurse material and texture 1 to the battery material. A load
            // result other than LoadInfoSuccess leaves that material unchanged.
            LoadInfo nurseTextureInfo = await ResourcesUtiliy.LoadResourceAsync(AssetUtility.GetBatteryTexture(0), 90, null);

            if (nurseTextureInfo.GetType() == typeof(LoadInfoSuccess))
            {
                Texture asset = (nurseTextureInfo as LoadInfoSuccess).Asset as Texture;
                nurseMat.SetTexture("_MainTex", asset);
            }

            LoadInfo batteryTextureInfo = await ResourcesUtiliy.LoadResourceAsync(AssetUtility.GetBatteryTexture(1), 90, null);

            if (batteryTextureInfo.GetType() == typeof(LoadInfoSuccess))
            {
                Texture asset = (batteryTextureInfo as LoadInfoSuccess).Asset as Texture;
                batteryMat.SetTexture("_MainTex", asset);
            }
            // Stores the current time as text under PowerTime once the textures have been handled.
            GameEntry.Setting.SetString(SettingKey.PowerTime, DateTime.Now.ToString());
        }

        void ChangeHeadImg()
        {
            HeadImg.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetUserHeadImgName(GameEntry.UserInfo.HeadId.ToString()));
        }

        private void RegisterBtn()
        {
            PowBtn.AddClickListener(OnPowerClick);
            ClassicModeBtn.AddClickListener(OnClassicModeBtnClick);
            EndlessModeBtn.AddClickListener(OnEndlessModeBtnClick);
            SettingBtn.AddClickListener(OnSoundBtnClick);
            LeaderBoardBtn.AddClickListener(OnLeaderBoardBtnClick);
            TurntableBtn.AddClickListener(OnTurntableBtnClick);
            SignInBtn.AddClickListener(OnSignInBtnClick);
            ShopBtn.AddClickListener(OnShopClick);
            TaskBtn.AddClickListener(OnTaskClick);
            TalentBtn.AddClickListener(OnTalentClick);
            HandleBookBtn.AddClickListener(OnHandleBookClick);
            HeadBtn.AddClickListener(OnHeadBtnClick);
            ShareBtn.AddClickListener(OnShareBtnClick);
            CoinBtn.AddClickListener(OnCoinBtnClick);
            DiamondBtn.AddClickListener(OnDiamondBtnClick);
            TestBtn.AddClickListener(OnTestBtnClick);
        }

        private void UnRegisterBtn()
        {
            PowBtn.onClick.RemoveAllListeners();
            ClassicModeBtn.onClick.RemoveAllListeners();
            EndlessModeBtn.onClick.RemoveAllListeners();
            SettingBtn.onClick.RemoveAllListeners();
            LeaderBoardBtn.onClick.RemoveAllListeners();
            TurntableBtn.onClick.RemoveAllListeners();
            SignInBtn.onClick.RemoveAllListeners();
            ShopBtn.onClick.RemoveAllListeners();
            TaskBtn.onClick.RemoveAllListeners();
            TalentBtn.onClick.RemoveAllListeners();
            ShareBtn.onClick.RemoveAllListeners();
            HandleBookBtn.onClick.RemoveAllListeners();
            HeadBtn.onClick.RemoveAllListeners();
            CoinBtn.onClick.RemoveAllListeners();
            DiamondBtn.onClick.RemoveAllListeners();
            TestBtn.onClick.RemoveAllListeners();
        }

        private void RegisteEvent()
        {
            // Each message is added here and removed in UnRegisterEvent with the same handler.
            GameEntry.SimpleEvent.AddSingleMsg("CoinChange", CoinChange);
            GameEntry.SimpleEvent.AddSingleMsg("PowerChange", PowerChange);
            GameEntry.SimpleEvent.AddSingleMsg("DiamondChange", DiamondChange);
            GameEntry.SimpleEvent.AddSingleMsg("ChangeHeadImg", ChangeHeadImg);
        }

        private void UnRegisterEvent()
        {
            GameEntry.SimpleEvent.RemoveAllMsg("CoinChange", CoinChange);
            GameEntry.SimpleEvent.RemoveAllMsg("PowerChange", PowerChange);
            GameEntry.SimpleEvent.RemoveAllMsg("DiamondChange", DiamondChange);
            GameEntry.SimpleEvent.RemoveAllMsg("ChangeHeadImg", ChangeHeadImg);
        }

        private void OnCoinBtnClick()
        {
            // The Coin button passes 2 as userData to the Shop form, while the Diamond and Shop
            // buttons pass 1.
            GameEntry.UI.OpenUIForm(UIType.Shop, 2);
        }
        private void OnDiamondBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.Shop, 1);
        }

        private void OnPowerClick()
        {
            GameEntry.UI.OpenUIForm(UIType.PowerUIForm, true);
        }
        private void OnClassicModeBtnClick()
        {
            if (GameEntry.Power.IsCanEnterGame())
            {
                GameDate.GameId = 0;
                // Classic mode checks power but does not spend it here. GameId 0 is set, and false
                // is cast to object so it is passed as the form's userData.
                GameEntry.UI.OpenUIForm(UIType.MapUIForm, (object)false);
            }
            else
            {
                GameEntry.UI.OpenUIForm(UIType.PowerUIForm, true);
            }
        }

        private void OnEndlessModeBtnClick()
        {
            if (GameEntry.Power.IsCanEnterGame())
            {
                // Endless mode spends PlayNeedPower first and sets GameId 1. Random.Range with
                // ints excludes its upper bound, so a total of 3 gives a process from 1 to 3, and
                // the level is picked the same way from 1 to that process's level count.
                GameEntry.Power.UpdatePower(-PowerComponent.PlayNeedPower);
                GameDate.GameId = 1;
                int curProcess = UnityEngine.Random.Range(1, GameEntry.Level.GetTotalProcess() + 1);
                GameEntry.Level.SetCurrProcess(curProcess);
                int levelId = UnityEngine.Random.Range(1, GameEntry.Level.GetCurrProcessLevelSum() + 1);
                GameEntry.Level.SetEndlessLevel(levelId);
                (GameEntry.Procedure.CurrentProcedure as ProcedureMain).StartGame();
            }
            else
            {
                GameEntry.UI.OpenUIForm(UIType.PowerUIForm, true);
            }
        }

        private void OnSoundBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.MusicSettingForm, true);
        }

        private void OnLeaderBoardBtnClick()
        {
            UIExtension.OpenUIFormWithBg(GameEntry.UI, UIType.RankForm);
        }
        
        private void OnTurntableBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.TurntableForm, true);
        }
        
        private void OnSignInBtnClick()
        {
            OpenSignInForm();
        }

        private void OnShopClick()
        {
            GameEntry.UI.OpenUIForm(UIType.Shop, 1);
        }

        private void OnHeadBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.UserInfoForm, true);
        }

        private void OnShareBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.AllGuideForm, false);
        }
   

        private void OnTaskClick()
        {
            GameEntry.UI.OpenUIForm(UIType.TaskForm, true);
        }

        private void OnTalentClick()
        {
            GameEntry.UI.OpenUIForm(UIType.TalentForm, false);
        }

        private void OnHandleBookClick()
        {
            GameEntry.UI.OpenUIForm(UIType.IllustrateForm, true);
        }

        private void ShowTip(string showText)
        {
            UIExtension.OpenNormalTip(GameEntry.UI, showText);
        }

        private void TestChoseTipForm()
        {
            // Builds a yes/no tip with Confirm as the left callback and Cancel as the right one;
            // both only log.
            ChoseTipData data = new ChoseTipData();
            data.Content = "重新开始会覆盖你的游戏进度，仍然要重新开始吗";
            data.Type = ChoseTipType.YesNo;
            data.Lcontent = "";
            data.Rcontent = "";
            data.Lfunc = Confirm;
            data.Rfunc = Cancel;

            UIExtension.OpenChoseTip(GameEntry.UI, data);
        }

        void Confirm()
        {
            Debug.Log("确定");
        }

        void Cancel()
        {
            Debug.Log("取消");
        }

        void PopSignForm()
        {
            string signTimeStr = GetSignTime();
            // A missing, "0" or empty stored time counts as never signed, so the form opens.
            if (signTimeStr == null || signTimeStr == "0" || signTimeStr == "")
            {
                OpenSignInForm();
            }
            else
            {
                // DateTime.Parse throws on a string it cannot read.
                signTime = DateTime.Parse(signTimeStr);
                if (IsPopSignForm(signTime,today))
                {
                    OpenSignInForm();
                }
            }
        }

        void OpenSignInForm()
        {
            GameEntry.UI.OpenUIForm(UIType.SignInForm, true);
        }

        /// <summary>
        /// Returns false on the same calendar day. Otherwise it returns true only if lastDay is
        /// earlier: a sign at 23:00 yesterday with today at 08:00 gives true, and a stored time
        /// later than today gives false.
        /// </summary>
        bool IsPopSignForm(DateTime lastDay, DateTime today)
        {
            if (lastDay.Year == today.Year)
                if (lastDay.Month == today.Month)
                    if (lastDay.Day == today.Day)
                    {
                        return false;
                    }
            if (DateTime.Compare(lastDay, today) < 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        void CoinChange()
        {
            // The event handler formats coins with GetCoinStr, while InitUIInfo uses
            // CoinSum.ToString().
            CoinText.text = GameEntry.Coin.GetCoinStr();
        }
        void PowerChange()
        {
            PowText.text = GameEntry.Power.CurPower.ToString();
        }
        void DiamondChange()
        {
            DiamondText.text = GameEntry.Diamond.CurDiamond.ToString();
        }
        
        string GetSignTime()
        {
            return GameEntry.Setting.GetString(SettingKey.SignTimeStr);
        }

        void OnTestBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.TestMainForm, false);
        }
    }
}
