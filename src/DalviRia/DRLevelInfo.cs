// Data row of the LevelInfo table (LevelInfo.txt): one level, id = process * 100 + level (1000, 10000 in later chapters).
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Needs sixteen columns. The first and third are skipped, and the id in the second is followed
    /// by thirteen values in fixed order. A short row or a bad cell throws, so the method returns
    /// true whenever it finishes.
    /// </summary>
    public class DRLevelInfo : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public int ColorSum { get; private set; }
        public int CustomValue { get; private set; }
        public float OneColorRatio { get; private set; }
        public float TwoColorRatio { get; private set; }
        public float ThreeColorRatio { get; private set; }
        public float FourColorRatio { get; private set; }
        public float FiveColorRatio { get; private set; }
        public int StrongerCount { get; private set; }
        public float StrongerRatio { get; private set; }
        public int VariationCount { get; private set; }
        public float VariationRatio { get; private set; }
        public bool IsBossLevel { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            // The id is stored as written; the level and process numbers are not split out of it
            // here.
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            ColorSum = int.Parse(columnStrings[index++]);
            CustomValue = int.Parse(columnStrings[index++]);
            // The five ratio columns follow, from one colour to five. They are parsed with the
            // current culture, which the host sets to invariant.
            OneColorRatio = float.Parse(columnStrings[index++]);
            TwoColorRatio = float.Parse(columnStrings[index++]);
            ThreeColorRatio = float.Parse(columnStrings[index++]);
            FourColorRatio = float.Parse(columnStrings[index++]);
            FiveColorRatio = float.Parse(columnStrings[index++]);
            StrongerCount = int.Parse(columnStrings[index++]);
            StrongerRatio = float.Parse(columnStrings[index++]);
            VariationCount = int.Parse(columnStrings[index++]);
            VariationRatio = float.Parse(columnStrings[index++]);
            // The last column must read "True" or "False" in any case, or bool.Parse throws.
            IsBossLevel = bool.Parse(columnStrings[index++]);
            return true;
        }
    }
}
