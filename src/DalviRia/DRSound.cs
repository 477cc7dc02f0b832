// Data row of the Sound table (Sound.txt): one sound, preloaded and played by id (SoundId).
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// One sound's playback settings; SoundExtension.PlaySound reads Priority, Loop, Volume and
    /// SoundGroup from it, and a SoundGroup of "Music" also gets a fade-in.
    /// </summary>
    public class DRSound : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string AssetName { get; private set; }
        public string SoundGroup { get; private set; }
        public int Priority { get; private set; }
        public bool Loop { get; private set; }
        public float Volume { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            AssetName = columnStrings[index++];
            SoundGroup = columnStrings[index++];
            Priority = int.Parse(columnStrings[index++]);
            // bool.Parse accepts "True" or "false" in any letter case and throws on anything else,
            // such as "1".
            Loop = bool.Parse(columnStrings[index++]);
            // Volume is the sound's level inside its group and is passed on as VolumeInSoundGroup.
            Volume = float.Parse(columnStrings[index++]);
            return true;
        }
    }
}
