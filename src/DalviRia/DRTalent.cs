/*
 * Fills one talent row from either a text row or a binary row. The text path cuts the row out of
 * the shared source string, splits it into columns, trims each column and parses them in a fixed
 * order. The binary path reads the same seven values with a BinaryReader in the same fixed order.
 * The columns must match this order exactly. A missing column throws IndexOutOfRangeException, and
 * a non-numeric cell throws FormatException from Parse.
 */
using GameFramework;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class DRTalent : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public int TalentImgId { get; private set; }
        public string TalentName { get; private set; }
        public int TalentTotalLevel { get; private set; }
        public string TalentDescribe { get; private set; }
        public float TalentValue { get; private set; }
        public int TalentUnlock { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            // The segment's Offset and Length pick this row out of a source string that may hold
            // the whole table. Each column is then trimmed so that padding cannot break int.Parse
            // or float.Parse.
            string[] columnStrings = dataRowSegment.Source.Substring(dataRowSegment.Offset, dataRowSegment.Length).Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Columns 0 and 2 are skipped without being read. With columns [a, "7", b, "12", ...],
            // m_Id becomes 7 and TalentImgId becomes 12.
            index++;
	        m_Id = int.Parse(columnStrings[index++]);
            index++;
            TalentImgId = int.Parse(columnStrings[index++]);
            TalentName = columnStrings[index++];
            TalentTotalLevel = int.Parse(columnStrings[index++]);
            TalentDescribe = columnStrings[index++];
            // float.Parse without a culture argument uses the current culture's decimal separator.
            TalentValue = float.Parse(columnStrings[index++]);
            TalentUnlock = int.Parse(columnStrings[index++]);
            
            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
	                // The binary layout has no skipped fields. The reads run id, image id, name,
	                // total level, description, value and unlock in that order. Each ReadString
	                // expects a length-prefixed UTF-8 string.
	                m_Id = binaryReader.ReadInt32();
                    TalentImgId = binaryReader.ReadInt32();
                    TalentName = binaryReader.ReadString();
                    TalentTotalLevel = binaryReader.ReadInt32();
                    TalentDescribe = binaryReader.ReadString();
                    TalentValue = binaryReader.ReadSingle();
                    TalentUnlock = binaryReader.ReadInt32();
                    
                }
            }
            
            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<Stream> dataRowSegment)
        {
            Log.Warning("Not implemented ParseDataRow(GameFrameworkSegment<Stream>)");
            return false;
        }

        private void GeneratePropertyArray()
        {
            
        }
    }
}
