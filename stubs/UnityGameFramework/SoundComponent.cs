// Working replacement of UnityGameFramework's SoundComponent and LocalizationComponent and
// GameFramework's ISoundGroup, PlaySoundParams and Language: written from the callers, not from the
// framework's sources. Nothing is played: the component keeps what it is asked (looping sounds until
// they are stopped, groups with their volume).
using System.Collections.Generic;
using GameFramework;
using GameFramework.Localization;
using GameFramework.Sound;

namespace GameFramework.Sound
{
    public partial interface ISoundGroup
    {
        float Volume { get; set; }
    }

    public sealed partial class PlaySoundParams
    {
        public bool Loop { get; set; }

        public int Priority { get; set; }

        public float VolumeInSoundGroup { get; set; }

        public float FadeInSeconds { get; set; }
    }
}

namespace GameFramework.Localization
{
    public enum Language
    {
        ChineseSimplified,
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed partial class SoundComponent : GameFrameworkComponent
    {
        private sealed class SoundGroup : ISoundGroup
        {
            public float Volume { get; set; }
        }

        private readonly Dictionary<string, SoundGroup> m_SoundGroups = new Dictionary<string, SoundGroup>();
        private readonly HashSet<int> m_PlayingSounds = new HashSet<int>();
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
                soundGroup.Volume = 1f;
                m_SoundGroups.Add(soundGroupName, soundGroup);
            }

            return soundGroup;
        }

        public int PlaySound(string soundAssetName, string soundGroupName, int priority, PlaySoundParams playSoundParams, Entity bindingEntity, object userData)
        {
            int serialId = NextSerialId(soundGroupName);
            if (playSoundParams != null && playSoundParams.Loop)
            {
                m_PlayingSounds.Add(serialId);
            }

            return serialId;
        }

        /// <summary>
        /// Answers a serial id for the sound; nothing is loaded.
        /// </summary>
        public int PreLoadSound(string soundAssetName, string soundGroupName)
        {
            return NextSerialId(soundGroupName);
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

        // the group is made the first time it is named
        private int NextSerialId(string soundGroupName)
        {
            GetSoundGroup(soundGroupName);
            return ++m_Serial;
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
