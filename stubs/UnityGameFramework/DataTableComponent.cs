// Working replacement of UnityGameFramework's DataTableComponent and DataRowBase and GameFramework's
// IDataTable<T>: written from the callers, not from the framework's sources. A table is made from a
// text: one row a line, blank lines and lines starting with '#' skipped.
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework;
using GameFramework.DataTable;

namespace GameFramework.DataTable
{
    public partial interface IDataTable<T>
    {
        int Count { get; }

        T GetDataRow(int id);

        T[] GetAllDataRows();
    }

    public abstract partial class DataTableBase
    {
        internal abstract void ParseData(string text);
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract partial class DataRowBase
    {
        public abstract int Id { get; }

        public virtual bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            Log.Warning("Not implemented ParseDataRow(GameFrameworkSegment<string>)");
            return false;
        }

        public virtual bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            Log.Warning("Not implemented ParseDataRow(GameFrameworkSegment<byte[]>)");
            return false;
        }

        public virtual bool ParseDataRow(GameFrameworkSegment<Stream> dataRowSegment)
        {
            Log.Warning("Not implemented ParseDataRow(GameFrameworkSegment<Stream>)");
            return false;
        }
    }

    public sealed partial class DataTableComponent : GameFrameworkComponent
    {
        private readonly Dictionary<Type, DataTableBase> m_DataTables = new Dictionary<Type, DataTableBase>();

        public IDataTable<T> GetDataTable<T>() where T : DataRowBase
        {
            DataTableBase dataTable;
            return m_DataTables.TryGetValue(typeof(T), out dataTable) ? (IDataTable<T>)dataTable : null;
        }

        /// <summary>
        /// Makes the table of a row type from a text; a table made again replaces the old one.
        /// </summary>
        public DataTableBase CreateDataTable(Type dataRowType, string text)
        {
            if (dataRowType == null || !typeof(DataRowBase).IsAssignableFrom(dataRowType) || text == null)
            {
                throw new GameFrameworkException("Data table is invalid.");
            }

            DataTableBase dataTable = (DataTableBase)Activator.CreateInstance(typeof(DataTable<>).MakeGenericType(dataRowType));
            dataTable.ParseData(text);
            // Each row type keeps a single table, so a table made again replaces the earlier one
            // here; the framework's data table manager throws a GameFrameworkException when a
            // table of the same type and name already exists.
            m_DataTables[dataRowType] = dataTable;
            return dataTable;
        }

        private sealed class DataTable<T> : DataTableBase, IDataTable<T> where T : DataRowBase, new()
        {
            private readonly Dictionary<int, T> m_DataRows = new Dictionary<int, T>();
            private readonly List<T> m_Ordered = new List<T>();

            public int Count
            {
                get
                {
                    return m_Ordered.Count;
                }
            }

            public T GetDataRow(int id)
            {
                T dataRow;
                return m_DataRows.TryGetValue(id, out dataRow) ? dataRow : null;
            }

            public T[] GetAllDataRows()
            {
                return m_Ordered.ToArray();
            }

            internal override void ParseData(string text)
            {
                int position = 0;
                while (position < text.Length)
                {
                    int end = text.IndexOf('\n', position);
                    if (end < 0)
                    {
                        end = text.Length;
                    }

                    int length = end - position;
                    if (length > 0 && text[end - 1] == '\r')
                    {
                        length--;
                    }

                    if (length > 0 && text[position] != '#' && text.Substring(position, length).Trim().Length > 0)
                    {
                        AddDataRow(new GameFrameworkSegment<string>(text, position, length));
                    }

                    position = end + 1;
                }
            }

            private void AddDataRow(GameFrameworkSegment<string> segment)
            {
                T dataRow = new T();
                try
                {
                    if (!dataRow.ParseDataRow(segment))
                    {
                        Log.Error("Can not parse data row '{0}' of '{1}'.", segment.Source.Substring(segment.Offset, segment.Length), typeof(T).Name);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Can not parse data row '{0}' of '{1}': {2}", segment.Source.Substring(segment.Offset, segment.Length), typeof(T).Name, exception.Message);
                    return;
                }

                if (m_DataRows.ContainsKey(dataRow.Id))
                {
                    // A row with an id already in the table is logged and dropped here, and the
                    // first row with that id stays; the framework throws a GameFrameworkException
                    // with this message instead of going on.
                    Log.Error("Already exist '{0}' in data table '{1}'.", dataRow.Id, typeof(T).Name);
                    return;
                }

                m_DataRows.Add(dataRow.Id, dataRow);
                m_Ordered.Add(dataRow);
            }
        }
    }
}
