// The project's own user component: id, name, head and title, kept in the settings.
using System;
using UnityGameFramework.Runtime;
using Random = UnityEngine.Random;

namespace DalviRia
{
    public class UserInfoComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Indexed by the stored title value; SetUserTitle clamps what it stores to 0 through 5,
        /// one value per entry.
        /// </summary>
        private static readonly string[] TitleNames = { "乡村卫士", "城镇卫士", "城市卫士", "洲际卫士", "地球卫士", "宇宙卫士" };
        private static readonly string[] NameHeads = { "快乐的", "勇敢的", "机智的", "可爱的", "冷静的", "神秘的", "热心的", "无敌的" };
        private static readonly string[] NameTails = { "护士", "医生", "卫士", "药丸", "小兵", "队长", "病毒猎人", "白大褂" };

        /// <summary>
        /// 用户真实id，第一次使用时生成
        /// </summary>
        public string TrueUserId
        {
            get
            {
                string id = GameEntry.Setting.GetString(SettingKey.TrueUserId);
                // An empty stored id counts as none yet. The new id is the GUID in "N" form, 32
                // hex digits without hyphens, and it is saved so every later read returns it.
                if (id == "")
                {
                    id = Guid.NewGuid().ToString("N");
                    GameEntry.Setting.SetString(SettingKey.TrueUserId, id);
                }
                return id;
            }
        }

        /// <summary>
        /// 用户显示id，第一次使用时生成
        /// </summary>
        public int ShowUserId
        {
            get
            {
                int id = GameEntry.Setting.GetInt(SettingKey.ShowUserId);
                // Zero marks an unset id. Random.Range on ints excludes its upper bound, so the
                // new id runs from 10000000 to 99999999: always eight digits and never 0.
                if (id == 0)
                {
                    id = Random.Range(10000000, 100000000);
                    GameEntry.Setting.SetInt(SettingKey.ShowUserId, id);
                }
                return id;
            }
        }

        /// <summary>
        /// 昵称，第一次使用时随机
        /// </summary>
        public string UserName
        {
            get
            {
                // The null default tells a missing key from a saved empty name, so only a name
                // that was never saved gets a random one, which the setter stores for later reads.
                string name = GameEntry.Setting.GetString(SettingKey.UserName, null);
                if (name == null)
                {
                    name = GetName();
                    UserName = name;
                }
                return name;
            }
            set { GameEntry.Setting.SetString(SettingKey.UserName, value); }
        }

        public int HeadId
        {
            get { return GameEntry.Setting.GetInt(SettingKey.HeadId); }
            set { GameEntry.Setting.SetInt(SettingKey.HeadId, value); }
        }

        public TitleType UserTitleType
        {
            get { return (TitleType)GameEntry.Setting.GetInt(SettingKey.UserTitleType); }
        }

        public string UserTitleTypeName
        {
            // Reads the stored value straight into the array, so it relies on the 0 to 5 range
            // that SetUserTitle writes.
            get { return TitleNames[(int)UserTitleType]; }
        }

        /// <summary>
        /// 用户等级：解锁到的章节
        /// </summary>
        public int Level
        {
            get { return GameEntry.Level.Process; }
        }

        /// <summary>
        /// 通过passedProcess个章节后的称号
        /// </summary>
        public void SetUserTitle(int passedProcess)
        {
            // passedProcess 0 or 1 gives title 0, 3 gives 2, and 6 or more gives 5, the last
            // title.
            int title = Math.Min(Math.Max(passedProcess - 1, 0), TitleNames.Length - 1);
            GameEntry.Setting.SetInt(SettingKey.UserTitleType, title);
        }

        public string GetName()
        {
            // 8 heads by 8 tails give 64 possible names; the exclusive upper bound of Random.Range
            // keeps each index in range.
            return NameHeads[Random.Range(0, NameHeads.Length)] + NameTails[Random.Range(0, NameTails.Length)];
        }
    }
}
