namespace DalviRia
{
    /// <summary>
    /// 版本信息。
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// 是否必须强制更新。
        /// </summary>
        public bool ForceGameUpdate;

        /// <summary>
        /// 获取最新的游戏版本号。
        /// </summary>
        public string LatestGameVersion;

        /// <summary>
        /// 获取内部游戏版本号。
        /// </summary>
        public int InternalGameVersion;

        /// <summary>
        /// 获取最新的内部资源版本号。
        /// </summary>
        public int InternalResourceVersion;

        /// <summary>
        /// 获取资源更新下载地址。
        /// </summary>
        public string ResUpdateUrl;

        /// <summary>
        /// 获取游戏更新下载地址。
        /// </summary>
        public string GameUpdateUrl;

        /// <summary>
        /// 获取的版本资源列表长度。
        /// </summary>
        public int VersionListLength;

        /// <summary>
        /// 获取的版本资源列表哈希值。
        /// </summary>
        public int VersionListHashCode;

        /// <summary>
        /// 获取的版本资源压缩列表长度。
        /// </summary>
        public int VersionListZipLength;

        /// <summary>
        /// 获取的版本资源压缩列表哈希值。
        /// </summary>
        public int VersionListZipHashCode;
    }
}
