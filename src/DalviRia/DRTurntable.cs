/*
 * Fills one prize-wheel row from either a text row or a binary row: icon id, name, description, a
 * float rate, prop id, a prop type string and an amount. Both paths read the fields in one fixed
 * order and keep them in properties with private setters, so a row cannot be changed after
 * parsing. A short row throws IndexOutOfRangeException, and a bad number throws FormatException.
 */
using GameFramework;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class DRTurntable : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public int IconImageId { get; private set; }
        public string PropsName { get; private set; }
        public string PropsDescription { get; private set; }
        public float Rate { get; private set; }
        public int PropsId { get; private set; }
        public string PropsType { get; private set; }
        public int PropSum { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            // Offset and Length select this row inside a shared source string. Every column is
            // trimmed before parsing so that padding does not reach Parse.
            string[] columnStrings = dataRowSegment.Source.Substring(dataRowSegment.Offset, dataRowSegment.Length).Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Columns 0 and 2 are skipped. For [a, "4", b, "9", "Gem", "Shiny", "0.25", "101",
            // "coin", "50"], the result is Id 4, IconImageId 9, Rate 0.25, PropsId 101 and PropSum
            // 50.
            index++;
	        m_Id = int.Parse(columnStrings[index++]);
            index++;
            IconImageId = int.Parse(columnStrings[index++]);
            PropsName = columnStrings[index++];
            PropsDescription = columnStrings[index++];
            // float.Parse here follows the current culture's decimal separator.
            Rate = float.Parse(columnStrings[index++]);
            PropsId = int.Parse(columnStrings[index++]);
            PropsType = columnStrings[index++];
            PropSum = int.Parse(columnStrings[index++]);
            
            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
	                // The binary order matches the text order but has no skipped fields. Strings
	                // are length-prefixed UTF-8, and Rate is a 4-byte float.
	                m_Id = binaryReader.ReadInt32();
                    IconImageId = binaryReader.ReadInt32();
                    PropsName = binaryReader.ReadString();
                    PropsDescription = binaryReader.ReadString();
                    Rate = binaryReader.ReadSingle();
                    PropsId = binaryReader.ReadInt32();
                    PropsType = binaryReader.ReadString();
                    PropSum = binaryReader.ReadInt32();
                    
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
