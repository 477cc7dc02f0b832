/*
 * Contract for data tables. LoadDataTable takes an asset in the form LoadType names,
 * GetDataRowSegments splits text, bytes or a stream into row segments, and ReleaseDataTableAsset
 * frees the asset.
 */
using System.Collections.Generic;
using System.IO;

namespace GameFramework.DataTable
{
    public interface IDataTableHelper
    {
        bool LoadDataTable(object dataTableAsset, LoadType loadType, object userData);

        IEnumerable<GameFrameworkSegment<string>> GetDataRowSegments(string text);

        IEnumerable<GameFrameworkSegment<byte[]>> GetDataRowSegments(byte[] bytes);

        IEnumerable<GameFrameworkSegment<Stream>> GetDataRowSegments(Stream stream);

        void ReleaseDataTableAsset(object dataTableAsset);
    }
}
