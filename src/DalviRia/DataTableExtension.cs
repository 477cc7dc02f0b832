// The project's data-table helpers: the column separators of the text tables and the parsing of
// array cells ("1001,1002") and of a text row into its trimmed columns.
using GameFramework;
using System;

namespace DalviRia
{
    public static class DataTableExtension
    {
        public static readonly char[] DataSplitSeparators = { '\t' };
        public static readonly char[] DataTrimSeparators = { '\"' };
        private static readonly char[] ArraySeparators = { ',' };

        public static string[] SplitDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = dataRowSegment.Source.Substring(dataRowSegment.Offset, dataRowSegment.Length).Split(DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTrimSeparators);
            }
            return columnStrings;
        }

        public static int[] ParseInt32Array(string value)
        {
            string[] parts = value.Split(ArraySeparators, StringSplitOptions.RemoveEmptyEntries);
            int[] result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                result[i] = int.Parse(parts[i]);
            }
            return result;
        }
    }
}
