// Data row of the Dialogue table (Dialogue.txt): one scripted dialogue. After the flags and the
// speakers come FirstSpeakerWordCount pairs of cells, the first speaker's line then the second
// speaker's; "0" or an empty cell is no line.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Reads the id from the second column and the flags and speakers from the fourth column on.
    /// The word count is followed by the interleaved lines.
    /// </summary>
    public class DRDialogue : DataRowBase
    {
        private int m_Id;
        private string[] m_FirstSpeakerWords;
        private string[] m_SecondSpeakerWords;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public bool IsFirstTimeEnter { get; private set; }
        public bool IsNeedBg { get; private set; }
        public bool IsSoliloquy { get; private set; }
        public bool IsNeedHeadImg { get; private set; }
        public string FirstSpeakerImgStr { get; private set; }
        public string FirstSpeakerName { get; private set; }
        public string SecondSpeakerImgStr { get; private set; }
        public string SecondSpeakerName { get; private set; }
        public int FirstSpeakerWordCount { get; private set; }

        public string GetFirstSpeakerWordAt(int index)
        {
            // The index must be below FirstSpeakerWordCount. The raw cell is returned, so a "0"
            // cell comes back as "0".
            return m_FirstSpeakerWords[index];
        }

        public string GetSecondSpeakerWordAt(int index)
        {
            return m_SecondSpeakerWords[index];
        }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            // bool.Parse takes "True" or "False" in any case and throws on anything else, such as
            // "1".
            IsFirstTimeEnter = bool.Parse(columnStrings[index++]);
            IsNeedBg = bool.Parse(columnStrings[index++]);
            IsSoliloquy = bool.Parse(columnStrings[index++]);
            IsNeedHeadImg = bool.Parse(columnStrings[index++]);
            FirstSpeakerImgStr = columnStrings[index++];
            FirstSpeakerName = columnStrings[index++];
            SecondSpeakerImgStr = columnStrings[index++];
            SecondSpeakerName = columnStrings[index++];
            FirstSpeakerWordCount = int.Parse(columnStrings[index++]);
            // Both arrays take the first speaker's count, so each index pairs one cell of each
            // speaker.
            m_FirstSpeakerWords = new string[FirstSpeakerWordCount];
            m_SecondSpeakerWords = new string[FirstSpeakerWordCount];
            for (int i = 0; i < FirstSpeakerWordCount; i++)
            {
                // The first speaker's cell is read without a bounds check, so a row that ends
                // early throws here.
                m_FirstSpeakerWords[i] = columnStrings[index++];
                // A missing second-speaker cell at the end of the row becomes "". With a count of
                // 2 and the cells "a", "b", "c", the first speaker gets "a", "c" and the second
                // gets "b", "".
                m_SecondSpeakerWords[i] = index < columnStrings.Length ? columnStrings[index++] : "";
            }
            return true;
        }
    }
}
