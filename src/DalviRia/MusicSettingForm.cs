/*
 * Volume settings dialog. On open, the two sliders are filled from settings keyed by the SoundType
 * names, and then listeners are attached. Moving a slider applies the volume at once, the close
 * and confirm buttons both just close the form, and OnClose removes every listener.
 */
using UnityGameFramework.Runtime;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
   public class MusicSettingForm : UGuiForm
    {
        public Button CloseBtn;
        public Slider BgMusicVolumeSlider;
        public Slider SoundVolumeSlider;
        public Button ConfirmBtn;
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // InitInfo runs before Register, so setting the slider values does not trigger the
            // volume handlers.
            InitInfo();
            Register();
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegister();
        }

        private void InitInfo()
        {
            BgMusicVolumeSlider.value = GameEntry.Setting.GetFloat(SoundType.Music.ToString());
            SoundVolumeSlider.value = GameEntry.Setting.GetFloat(SoundType.Sound.ToString());
         }

        private void Register()
        {
            CloseBtn.AddClickListener(OnCloseBtnClick);
            ConfirmBtn.AddClickListener(OnConfirmBtnClick);
            BgMusicVolumeSlider.onValueChanged.AddListener(OnBgMusicVolumeSliderClick);
            SoundVolumeSlider.onValueChanged.AddListener(OnSoundVolumeSliderClick);
        }

        private void UnRegister()
        {
            CloseBtn.onClick.RemoveAllListeners();
            ConfirmBtn.onClick.RemoveAllListeners();
            BgMusicVolumeSlider.onValueChanged.RemoveAllListeners();
            SoundVolumeSlider.onValueChanged.RemoveAllListeners();
        }

        private void OnBgMusicVolumeSliderClick(float value)
        {
            // Music volume is set for the Music type with the "Music" group name. The sound slider
            // sets the volume for all sounds.
            GameEntry.Sound.SetVolume(SoundType.Music, "Music", value);
        }

        private void OnSoundVolumeSliderClick(float value)
        {
            GameEntry.Sound.SetAllSoundVolume(value);
        }

        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }

        private void OnConfirmBtnClick()
        {
            // Confirm does the same as Close; the sliders have already applied their values.
            GameEntry.UI.CloseUIForm(UIForm);
        }
    }
}
