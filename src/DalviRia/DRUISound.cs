/*
 * Fills one UI sound row, holding an asset name, an integer priority and a float volume, from
 * either a text row or a binary row. Both paths read the fields in the same order, after the id.
 */
using GameFramework;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class DRUISound : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string AssetName { get; private set; }
        public int Priority { get; private set; }
        public float Volume { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            // Offset and Length cut this row out of a shared source string, and each column is
            // trimmed before parsing.
            string[] columnStrings = dataRowSegment.Source.Substring(dataRowSegment.Offset, dataRowSegment.Length).Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            index++;
	        // Column 0 is skipped, the id is read from column 1 and column 2 is skipped. For [a,
	        // "2", b, "click", "0", "0.8"], the result is Id 2, AssetName "click", Priority 0 and
	        // Volume 0.8.
	        m_Id = int.Parse(columnStrings[index++]);
            index++;
            AssetName = columnStrings[index++];
            Priority = int.Parse(columnStrings[index++]);
            Volume = float.Parse(columnStrings[index++]);
            
            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
	                // The binary layout is an Int32 id, a length-prefixed UTF-8 asset name, an
	                // Int32 priority and a 4-byte float volume, with no skipped fields.
	                m_Id = binaryReader.ReadInt32();
                    AssetName = binaryReader.ReadString();
                    Priority = binaryReader.ReadInt32();
                    Volume = binaryReader.ReadSingle();
                    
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
