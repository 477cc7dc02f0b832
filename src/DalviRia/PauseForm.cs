/*
 * Pause menu: opening it reflects the stored music and sound settings in two toggles, wires the
 * buttons and broadcasts Stop. Closing or continuing broadcasts Continue, and the main menu button
 * ends the game. The toggles mute and restore volume, remembering the last nonzero level in
 * settings so that a later unmute can bring it back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    /// <summary>
    /// 暂停界面
    /// </summary>
    public class PauseForm : UGuiForm
    {
        public Button CloseBtn;
        public Button ContinueBtn;
        public Button MainMenuBtn;
        public Toggle MusicToggle;
        public Toggle SoundToggle;

        #region Ugui
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The toggles are set before their listeners are added, so a changed isOn here does
            // not fire the volume handlers.
            InitInfo();
            RegisterBtn();
            GameEntry.SimpleEvent.SendMsg("Stop");
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Removing every listener on close keeps a reopened form from adding the same handlers
            // twice.
            UnRegister();
        }
        #endregion

        private void InitInfo()
        {
            MusicToggle.isOn = ToggleIsOn(SoundType.Music);
            SoundToggle.isOn = ToggleIsOn(SoundType.Sound);
        }

        private void RegisterBtn()
        {
            CloseBtn.AddClickListener(OnCloseBtnClick);
            ContinueBtn.AddClickListener(OnContinueBtnClick);
            MainMenuBtn.AddClickListener(OnMainMenuBtnClick);
            MusicToggle.onValueChanged.AddListener(OnMusicToggleClick);
            SoundToggle.onValueChanged.AddListener(OnSoundToggleClick);
        }

        private void UnRegister()
        {
            CloseBtn.onClick.RemoveAllListeners();
            ContinueBtn.onClick.RemoveAllListeners();
            MainMenuBtn.onClick.RemoveAllListeners();
            MusicToggle.onValueChanged.RemoveAllListeners();
            SoundToggle.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Both close paths do the same thing: close the form, then send Continue with true.
        /// </summary>
        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            GameEntry.SimpleEvent.SendMsg("Continue", true);
        }

        private void OnContinueBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            GameEntry.SimpleEvent.SendMsg("Continue", true);
        }

        private void OnMainMenuBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            (GameEntry.Procedure.CurrentProcedure as ProcedureGame).EndGame();
        }

        private void OnMusicToggleClick(bool value)
        {
            
            if (value)
            {
                // Restores the saved level; when no nonzero level was saved, it falls back to 0.3,
                // so switching music on never leaves it at zero.
                if (GameEntry.Setting.GetFloat(SettingKey.PreviousMusic) != 0f)
                {
                    GameEntry.Sound.SetVolume(SoundType.Music, "Music", GameEntry.Setting.GetFloat(SettingKey.PreviousMusic));
                }
                else
                {
                    GameEntry.Sound.SetVolume(SoundType.Music, "Music", 0.3f);
                }
            }
            else
            {
                // Only a positive volume is saved, so muting twice cannot overwrite the remembered
                // level with zero; for example, 0.6 is stored and then restored on the next
                // switch-on.
                if (GameEntry.Sound.GetVolume("Music") > 0f)
                {
                    GameEntry.Setting.SetFloat(SettingKey.PreviousMusic, GameEntry.Sound.GetVolume("Music"));
                }
                GameEntry.Sound.SetVolume(SoundType.Music, "Music", 0f);
            }
        }

        private void OnSoundToggleClick(bool value)
        {
            if (value)
            {
                if (GameEntry.Setting.GetFloat(SettingKey.PreviousSound) != 0f)
                {
                    GameEntry.Sound.SetAllSoundVolume(GameEntry.Setting.GetFloat(SettingKey.PreviousSound));
                }
                else
                {
                    // Sound falls back to full volume, unlike music's 0.3, and SetAllSoundVolume
                    // is used instead of the per-name call.
                    GameEntry.Sound.SetAllSoundVolume(1f);
                }
            }
            else
            {
                if (GameEntry.Sound.GetVolume("Sound") > 0f)
                {
                    GameEntry.Setting.SetFloat(SettingKey.PreviousSound, GameEntry.Sound.GetVolume("Sound"));
                }
                GameEntry.Sound.SetAllSoundVolume(0f);
            }
        }

        private bool ToggleIsOn(SoundType soundType)
        {
            // The setting key is the enum name, such as Music or Sound; a stored zero means the
            // toggle starts off.
            if (GameEntry.Setting.GetFloat(soundType.ToString()) == 0f)
            {
                return false;
            }
            return true;
        }
    }
}
