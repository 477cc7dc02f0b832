/*
 * Fills one task row, holding a description, a count, a reward prop id and a reward amount, from
 * either a text row or a binary row. The text path splits and trims the columns, then parses them
 * by position. The binary path reads the same fields in the same order. A short row throws
 * IndexOutOfRangeException, and a non-numeric cell throws FormatException.
 */
using GameFramework;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class DRTasks : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string TaskDescription { get; private set; }
        public int TaskSum { get; private set; }
        public int TaskRwardPropId { get; private set; }
        public int TaskRewardPropSum { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            // Offset and Length cut this row out of a source string that may hold many rows.
            // Trimming each column keeps padding out of int.Parse.
            string[] columnStrings = dataRowSegment.Source.Substring(dataRowSegment.Offset, dataRowSegment.Length).Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Column 0 is skipped, the id comes from column 1 and column 2 is skipped. For [a,
            // "3", b, "Kill", "10", "5", "2"], the result is Id 3, TaskSum 10, TaskRwardPropId 5
            // and TaskRewardPropSum 2.
            index++;
	        m_Id = int.Parse(columnStrings[index++]);
            index++;
            TaskDescription = columnStrings[index++];
            TaskSum = int.Parse(columnStrings[index++]);
            TaskRwardPropId = int.Parse(columnStrings[index++]);
            TaskRewardPropSum = int.Parse(columnStrings[index++]);
            
            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
	                // The binary layout has no skipped fields. It holds an Int32 id, a
	                // length-prefixed UTF-8 description and three Int32 values, in this order.
	                m_Id = binaryReader.ReadInt32();
                    TaskDescription = binaryReader.ReadString();
                    TaskSum = binaryReader.ReadInt32();
                    TaskRwardPropId = binaryReader.ReadInt32();
                    TaskRewardPropSum = binaryReader.ReadInt32();
                    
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
