/*
 * Holds the game version string, an integer internal version and the address used to request the
 * latest version. All three are auto-properties with public getters and setters.
 */
namespace DalviRia
{
    public class BuildInfo
    {
        /// <summary>
        /// 获取或设置游戏版本号。
        /// </summary>
        public string GameVersion
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置内部游戏版本号。
        /// </summary>
        public int InternalGameVersion
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置请求游戏最新版本的地址。
        /// </summary>
        public string CheckVersionUrl
        {
            get;
            set;
        }
    }
}
