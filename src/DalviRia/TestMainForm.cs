/*
 * Debug panel that changes game state directly: it sets GameDate test flags read elsewhere (level
 * unlock, forced hit, level looping, turntable result, extra sign-ins), edits saved settings, adds
 * diamonds, or wipes all PlayerPrefs. OnOpen attaches every listener and OnClose removes every
 * one, so reopening does not duplicate handlers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class TestMainForm : UGuiForm
    {
        public Button TestSignBtn;
        public Button TestTurntableBtn;
        public Button ClearBtn;
        public Button CloseBtn;
        public Button ClearGuideBtn;
        public Button[] LevelBtn;
        public Toggle IsloopLevelToggle;
        public Dropdown TestTurnTableDropdown;
        public Toggle IsMustHitToggle;
        public Toggle IsLevelLockToggle;
        public Button AddDiamondBtn;



        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            TestSignBtn.AddClickListener(OnTestSignBtnClick);
            TestTurntableBtn.AddClickListener(OnTestTurntableBtnClick);
            ClearBtn.AddClickListener(OnClearBtnClick);
            CloseBtn.AddClickListener(OnCloseBtnClick);
            ClearGuideBtn.AddClickListener(OnClearGuideBtnClick);

            for (int i = 0; i < LevelBtn.Length; i++)
            {
                // Passes a 1-based level number, so LevelBtn[0] selects level 1.
                LevelBtn[i].AddClickListener(OnLevelBtnClick, i + 1);
            }

            IsloopLevelToggle.onValueChanged.AddListener(OnIsLoopLevelToggleClick);

            TestTurnTableDropdown.onValueChanged.AddListener(OnTurnTableClick);

            IsMustHitToggle.onValueChanged.AddListener(OnMustHitClick);

            IsLevelLockToggle.onValueChanged.AddListener(OnLevelLockClick);

            AddDiamondBtn.AddClickListener(OnDiamondBtnClick);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            TestSignBtn.onClick.RemoveAllListeners();
            TestTurntableBtn.onClick.RemoveAllListeners();
            ClearBtn.onClick.RemoveAllListeners();
            CloseBtn.onClick.RemoveAllListeners();
            ClearGuideBtn.onClick.RemoveAllListeners();

            for (int i = 0; i < LevelBtn.Length; i++)
            {
                LevelBtn[i].onClick.RemoveAllListeners();
            }

            IsloopLevelToggle.onValueChanged.RemoveAllListeners();

            TestTurnTableDropdown.onValueChanged.RemoveAllListeners();

            IsMustHitToggle.onValueChanged.RemoveAllListeners();

            IsLevelLockToggle.onValueChanged.RemoveAllListeners();

            AddDiamondBtn.onClick.RemoveAllListeners();
        }

        private void OnDiamondBtnClick()
        {
            GameEntry.Diamond.UpdateDiamond(100);
        }

        /// <summary>
        /// Read by MapUIForm.OnOpen, which unlocks every map button while this is true.
        /// </summary>
        private void OnLevelLockClick(bool value)
        {
            if (value)
            {
                GameDate.TestLevelUnLock = true;
            }
            else
            {
                GameDate.TestLevelUnLock = false;
            }
        }

        private void OnMustHitClick(bool value)
        {
            if (value)
            {
                GameDate.TestMustHit = true;
            }
            else
            {
                GameDate.TestMustHit = false;
            }
        }

        private void OnLevelBtnClick(int currentLevel)
        {
            // Choosing a level also clears TestReSetLevel, the same effect as switching the loop
            // toggle on.
            GameDate.TestReSetLevel = false;
            GameEntry.Level.CurLevel = currentLevel;
        }

        private void OnTurnTableClick(int value)
        {
            // Copies dropdown index 0 to 7 into TestTurnTableId; any other index leaves the
            // previous value unchanged.
            switch (value)
            {
                case 0:
                    GameDate.TestTurnTableId = 0;
                    break;
                case 1:
                    GameDate.TestTurnTableId = 1;
                    break;
                case 2:
                    GameDate.TestTurnTableId = 2;
                    break;
                case 3:
                    GameDate.TestTurnTableId = 3;
                    break;
                case 4:
                    GameDate.TestTurnTableId = 4;
                    break;
                case 5:
                    GameDate.TestTurnTableId = 5;
                    break;
                case 6:
                    GameDate.TestTurnTableId = 6;
                    break;
                case 7:
                    GameDate.TestTurnTableId = 7;
                    break;
            }
        }

        private void OnIsLoopLevelToggleClick(bool value)
        {
            // Inverted mapping: looping on means TestReSetLevel false, looping off means true.
            if (value)
            {
                Debug.Log("循环关卡");
                GameDate.TestReSetLevel = false;
            }
            else
            {
                Debug.Log("不循环关卡");
                GameDate.TestReSetLevel = true;
            }
        }

        private void OnClearGuideBtnClick()
        {
            GameEntry.Setting.SetBool(SettingKey.IsFinishGuide, false);
        }

        private void OnTestSignBtnClick()
        {
            GameDate.TestSignNum += 1;
        }

        private void OnTestTurntableBtnClick()
        {
            // Adds 5 to the saved count of free turntable spins left today; the setting is read,
            // incremented and written back.
            int value = GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime);
            value += 5;
            GameEntry.Setting.SetInt(SettingKey.TodayFreeTurntableRemainTime, value);
        }

        private void OnClearBtnClick()
        {
            // Erases every PlayerPrefs key, not only this game's settings, then quits;
            // Application.Quit is ignored inside the Unity editor.
            PlayerPrefs.DeleteAll();
            Application.Quit();
        }

        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }
    }
}
