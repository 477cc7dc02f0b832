// The project's own sound extensions: sounds and music by SoundId through the Sound table, and the volumes.
using System.Collections.Generic;
using GameFramework.Sound;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Tracks at most one current music (its component, sound id and serial id) plus the serial ids
    /// of looping non-music sounds; all of this is static and shared by every SoundComponent.
    /// </summary>
    public static class SoundExtension
    {
        private const string MusicGroup = "Music";
        private const string SoundGroup = "Sound";
        private const int MaxCombo = 5;

        private static SoundComponent s_MusicSound;
        private static int? s_MusicSerialId;
        /// <summary>
        /// StopMusic does not clear this, but the check in PlayMusic also needs s_MusicSound, which
        /// StopMusic sets to null, so the same id plays again after a stop.
        /// </summary>
        private static int s_MusicId;
        private static readonly List<int> s_LoopSerialIds = new List<int>();

        public static int? PlaySound(this SoundComponent soundComponent, int soundId, Entity bindingEntity = null, object userData = null)
        {
            DRSound drSound = GameEntry.DataTable.GetDataTable<DRSound>().GetDataRow(soundId);
            // An id missing from the Sound table logs a warning and returns null without playing
            // anything.
            if (drSound == null)
            {
                Log.Warning("Can not load sound '{0}' from data table.", soundId.ToString());
                return null;
            }

            PlaySoundParams playSoundParams = new PlaySoundParams();
            playSoundParams.Priority = drSound.Priority;
            playSoundParams.Loop = drSound.Loop;
            playSoundParams.VolumeInSoundGroup = drSound.Volume;
            // Only sounds in the Music group fade in, over GameDate.MusicFadeTime.
            if (drSound.SoundGroup == MusicGroup)
            {
                playSoundParams.FadeInSeconds = GameDate.MusicFadeTime;
            }
            int serialId = soundComponent.PlaySound(AssetUtility.GetSoundAsset(drSound.AssetName), drSound.SoundGroup, drSound.Priority, playSoundParams, bindingEntity, userData);
            // Looping music is left out here because StopMusic handles it; other looping sounds
            // are kept for StopSoundAllLoadedSounds.
            if (drSound.Loop && drSound.SoundGroup != MusicGroup)
            {
                s_LoopSerialIds.Add(serialId);
            }
            return serialId;
        }

        /// <summary>
        /// 播放音乐，正在播放同一音乐时不重新播放
        /// </summary>
        public static int? PlayMusic(this SoundComponent soundComponent, int musicId, object userData = null)
        {
            // Asking for the music already playing on the same component returns its serial id
            // without restarting it, so calling PlayGameMusic(false) twice in a row plays
            // GameMusic once.
            if (s_MusicSound == soundComponent && s_MusicId == musicId)
            {
                return s_MusicSerialId;
            }

            // The old music fades out before the new one starts through PlaySound, so DRSound
            // settings, fade-in included, apply to music as well.
            soundComponent.StopMusic();
            s_MusicSound = soundComponent;
            s_MusicId = musicId;
            // If musicId is not in the table this is null, yet s_MusicId and s_MusicSound are
            // kept, so a repeat call with that id returns null at once.
            s_MusicSerialId = soundComponent.PlaySound(musicId, null, userData);
            return s_MusicSerialId;
        }

        public static void PlayGameMusic(this SoundComponent soundComponent, bool danger)
        {
            soundComponent.PlayMusic(danger ? SoundId.DangerMusic : SoundId.GameMusic);
        }

        public static void StopMusic(this SoundComponent soundComponent)
        {
            // Only the component that owns the music stops it; the state is cleared either way.
            if (s_MusicSound == soundComponent && s_MusicSerialId != null)
            {
                soundComponent.StopSound(s_MusicSerialId.Value, GameDate.MusicFadeTime);
            }
            s_MusicSound = null;
            s_MusicSerialId = null;
        }

        /// <summary>
        /// 停止所有循环音效（不含音乐）
        /// </summary>
        public static void StopSoundAllLoadedSounds(this SoundComponent soundComponent, int fadeOutSeconds)
        {
            for (int i = 0; i < s_LoopSerialIds.Count; i++)
            {
                soundComponent.StopSound(s_LoopSerialIds[i], fadeOutSeconds);
            }
            // The list is emptied after stopping, so each tracked looping sound is stopped once by
            // this call.
            s_LoopSerialIds.Clear();
        }

        /// <summary>
        /// 设置声音组音量并保存（键为SoundType名）
        /// </summary>
        public static void SetVolume(this SoundComponent soundComponent, SoundType soundType, string soundGroupName, float volume)
        {
            soundComponent.GetSoundGroup(soundGroupName).Volume = volume;
            // The value is saved under the SoundType name, the key that StartDay reads back on the
            // next launch.
            GameEntry.Setting.SetFloat(soundType.ToString(), volume);
        }

        public static void SetAllSoundVolume(this SoundComponent soundComponent, float volume)
        {
            soundComponent.SetVolume(SoundType.Sound, SoundGroup, volume);
        }

        public static float GetVolume(this SoundComponent soundComponent, string soundGroupName)
        {
            return soundComponent.GetSoundGroup(soundGroupName).Volume;
        }

        public static void PlayComboSound(this SoundComponent soundComponent, int comboCount)
        {
            // Counts below 1 play Combo1 and counts above MaxCombo play the fifth sound: 0 gives
            // Combo1, 3 gives Combo1 + 2 and 9 gives Combo1 + 4.
            soundComponent.PlaySound(SoundId.Combo1 + Mathf.Clamp(comboCount, 1, MaxCombo) - 1);
        }

        /// <summary>
        /// 病毒变成破碎病毒的音效
        /// </summary>
        public static void ProductBreakSound(this SoundComponent soundComponent, BallType ballType)
        {
            switch (ballType)
            {
                case BallType.virusStop:
                    soundComponent.PlaySound(SoundId.StopBallEffect);
                    break;
                case BallType.virusBack:
                    soundComponent.PlaySound(SoundId.BackEffect);
                    break;
                case BallType.virusReduce:
                    soundComponent.PlaySound(SoundId.SlowDownEfect);
                    break;
                // Every BallType not listed above plays EffectBorn.
                default:
                    soundComponent.PlaySound(SoundId.EffectBorn);
                    break;
            }
        }
    }
}
