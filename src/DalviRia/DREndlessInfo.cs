// Data row of the EndlessInfo table (EndlessInfo.txt): one endless difficulty, id = Difficult value.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Needs fifteen columns. The first and third are skipped, then the id and twelve values follow
    /// in fixed order. A short row throws, so the method returns true whenever it finishes.
    /// </summary>
    public class DREndlessInfo : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public int UpgradeCount { get; private set; }
        public int ColorSum { get; private set; }
        public int StrongerCondition { get; private set; }
        public float StrongerRatio { get; private set; }
        public int VariationCondition { get; private set; }
        public float VariationRatio { get; private set; }
        public float OneColorRatio { get; private set; }
        public float TwoColorRatio { get; private set; }
        public float ThreeColorRatio { get; private set; }
        public float FourColorRatio { get; private set; }
        public float FiveColorRatio { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            UpgradeCount = int.Parse(columnStrings[index++]);
            ColorSum = int.Parse(columnStrings[index++]);
            StrongerCondition = int.Parse(columnStrings[index++]);
            // float.Parse follows the current culture, which the host's Session sets to invariant
            // so that a dot is read as the decimal point.
            StrongerRatio = float.Parse(columnStrings[index++]);
            VariationCondition = int.Parse(columnStrings[index++]);
            VariationRatio = float.Parse(columnStrings[index++]);
            // The five ratio columns come last, in order from one colour to five.
            OneColorRatio = float.Parse(columnStrings[index++]);
            TwoColorRatio = float.Parse(columnStrings[index++]);
            ThreeColorRatio = float.Parse(columnStrings[index++]);
            FourColorRatio = float.Parse(columnStrings[index++]);
            FiveColorRatio = float.Parse(columnStrings[index++]);
            return true;
        }
    }
}
