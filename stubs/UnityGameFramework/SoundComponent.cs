// Working replacement of UnityGameFramework's SoundComponent and LocalizationComponent and
// GameFramework's ISoundGroup, PlaySoundParams and Language: written from the callers, not from the
// framework's sources. Nothing is played: the component keeps what it is asked (looping sounds until
// they are stopped, groups with their volume and mute, preloaded sounds).
using System.Collections.Generic;
using GameFramework;
using GameFramework.Localization;
using GameFramework.Sound;

namespace GameFramework.Sound
{
    public partial interface ISoundGroup
    {
        string Name { get; }

        float Volume { get; set; }

        bool Mute { get; set; }
    }

    public sealed partial class PlaySoundParams
    {
        public PlaySoundParams()
        {
            VolumeInSoundGroup = 1f;
        }

        public bool Loop { get; set; }

        public int Priority { get; set; }

        public float VolumeInSoundGroup { get; set; }

        public float SpatialBlend { get; set; }

        public float FadeInSeconds { get; set; }
    }
}

namespace GameFramework.Localization
{
    public enum Language
    {
        Unspecified,
        ChineseSimplified,
        English,
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed partial class SoundComponent : GameFrameworkComponent
    {
        private sealed class SoundGroup : ISoundGroup
        {
            public string Name { get; set; }

            public float Volume { get; set; }

            public bool Mute { get; set; }
        }

        private sealed class SoundInfo
        {
            public int SerialId;
            public string SoundAssetName;
            public string SoundGroupName;
            public PlaySoundParams PlaySoundParams;
            public object UserData;
        }

        private readonly Dictionary<string, SoundGroup> m_SoundGroups = new Dictionary<string, SoundGroup>();
        private readonly Dictionary<int, SoundInfo> m_PlayingSounds = new Dictionary<int, SoundInfo>();
        private readonly List<SoundInfo> m_PreLoadedSounds = new List<SoundInfo>();
        private int m_Serial;

        /// <summary>
        /// A group by name, made (volume 1) the first time it is named.
        /// </summary>
        public ISoundGroup GetSoundGroup(string soundGroupName)
        {
            SoundGroup soundGroup;
            if (!m_SoundGroups.TryGetValue(soundGroupName, out soundGroup))
            {
                soundGroup = new SoundGroup();
                soundGroup.Name = soundGroupName;
                soundGroup.Volume = 1f;
                m_SoundGroups.Add(soundGroupName, soundGroup);
            }

            return soundGroup;
        }

        public int PlaySound(string soundAssetName, string soundGroupName, int priority = 0, PlaySoundParams playSoundParams = null, object userData = null)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, (Entity)null, userData);
        }

        public int PlaySound(string soundAssetName, string soundGroupName, int priority, PlaySoundParams playSoundParams, Entity bindingEntity, object userData)
        {
            SoundInfo soundInfo = CreateSoundInfo(soundAssetName, soundGroupName, playSoundParams ?? new PlaySoundParams(), userData);
            if (soundInfo.PlaySoundParams.Loop)
            {
                m_PlayingSounds.Add(soundInfo.SerialId, soundInfo);
            }

            return soundInfo.SerialId;
        }

        /// <summary>
        /// Keeps the sound asked for and answers its serial id; nothing is loaded.
        /// </summary>
        public int PreLoadSound(string soundAssetName, string soundGroupName)
        {
            SoundInfo soundInfo = CreateSoundInfo(soundAssetName, soundGroupName, null, null);
            m_PreLoadedSounds.Add(soundInfo);
            return soundInfo.SerialId;
        }

        public bool StopSound(int serialId, float fadeOutSeconds = 0f)
        {
            return m_PlayingSounds.Remove(serialId);
        }

        public void StopAllLoadedSounds()
        {
            m_PlayingSounds.Clear();
        }

        public void StopAllLoadingSounds()
        {
        }

        private SoundInfo CreateSoundInfo(string soundAssetName, string soundGroupName, PlaySoundParams playSoundParams, object userData)
        {
            GetSoundGroup(soundGroupName);
            SoundInfo soundInfo = new SoundInfo();
            soundInfo.SerialId = ++m_Serial;
            soundInfo.SoundAssetName = soundAssetName;
            soundInfo.SoundGroupName = soundGroupName;
            soundInfo.PlaySoundParams = playSoundParams;
            soundInfo.UserData = userData;
            return soundInfo;
        }
    }

    public sealed partial class LocalizationComponent : GameFrameworkComponent
    {
        private Language m_Language = Language.ChineseSimplified;

        public Language Language
        {
            get
            {
                return m_Language;
            }
            set
            {
                m_Language = value;
            }
        }

        /// <summary>
        /// Nothing reads a dictionary, so none is loaded; the request is logged.
        /// </summary>
        public void LoadDictionary(string dictionaryName, string dictionaryAssetName, LoadType loadType, int priority, object userData)
        {
            Log.Info("Dictionary '{0}' ({1}) is not loaded.", dictionaryName, dictionaryAssetName);
        }
    }
}
