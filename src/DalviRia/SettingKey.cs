/*
 * Central list of string keys under which game data is stored and fetched through the Setting
 * component, covering currency, sign-in, progress, scores, audio toggles, talents and user
 * identity. Most keys name a single stored value. TalentKey is a prefix: TalentComponent joins it
 * with a talent id to get one entry per talent. The fields are static but not readonly, so code
 * can reassign a key at runtime and change where values are read and written.
 */
namespace DalviRia
{
    //Key存放路径，用于存放和获取本地数据
    public static class SettingKey
    {
        //存放上一次签到时间
        public static string LastSignInTime = "LastSignInTime";
        //累积分数key值
        public static string TotalScore = "TotalScore";
        //金币数量
        public static string CoinSum = "CoinSum";
        //今日使用的金币
        public static string TodayUseCoin = "TodayUseCoin";
        //能量数量
        public static string PowerSum = "PowerSum";
        //钻石数量
        public static string DiamondSum = "DiamondSum";
        //今日使用的钻石
        public static string TodayUseDiamond = "TodayUseDiamond";
        //今日看视频兑换商店物体的数量
        public static string TodayShopVideoSum = "TodayShopVideoSum";
        //当前进度
        public static string Process = "Process";
        //新手引导进度
        public static string NewProcess = "NewProcess";
        //老手引导进度
        public static string OldProcess = "OldProcess";
        //信件数量
        public static string LetterSum = "LetterSum";
        //buff是否已存储
        public static string BuffStore = "BuffStore";
        //连续签到次数
        public static string SignNumStr = "SignNumStr";
        //签到时间
        public static string SignTimeStr = "SignTimeStr";
        //最高分
        public static string HighestScore = "HighestScore";
        //无尽的最高分
        public static string EndlesshighestScore = "EndlesshighestScore";
        //无尽分数下的击杀数量
        public static string EndlessHightestKillSum = "EndlessHightestKillSum";

        //音乐启停开关
        public static string MusicToggle = "MusicToggle";
        //音效启停开关
        public static string SoundToggle = "SoundToggle";
        //记录游戏是否是第一次进入
        public static string FirstEndGame = "FirstEndGame";
        //通关记录
        public static string PassGame = "PassGame";
        //能量视频激活处的剩余可使用次数
        public static string TodayVideoPowerRemainTimes = "TodayVideoPowerRemainTimes";
        //当前语言
        public static string CurrentLanguage = "CurrentLanguage";

        //转盘的剩余时间
        public static string TodayVideoTurntableRemainTime = "TodayVideoTurntableRemainTime";
        //转盘的剩余时间
        public static string TodayFreeTurntableRemainTime = "TodayFreeTurntableRemainTime";




        //天赋存放key
        public static string TalentKey = "Talent_";

        //天赋升级次数
        public static string UpgradeTime = "UpgradeTime";

        //天赋解锁进度
        public static string UnLockTalentProcess = "UnLockTalentProcess";

        //游戏进行到第几关
        public static string Chapter = "Chapter";

        //用户真实id
        public static string TrueUserId = "TrueUserId";

        //用户显示id
        public static string ShowUserId = "ShowUserId";
        //用户昵称
        public static string UserName = "UserName";
        //TitleId
        public static string UserTitleType = "UserTitleType";
        //用户头像id
        public static string HeadId = "HeadId";
        //用户是否已经完成引导
        public static string IsFinishGuide = "IsFinishGuide";

        //序列化时间戳
        public static string SeverTimeStamp = "SeverTimeStamp";

        //体力领取时间
        public static string PowerTime = "PowerTime";

        //进入游戏之前的音乐状态
        public static string PreviousMusic = "PreviousMusic";

        /// <summary>
        /// Each key's string matches its field name. Changing a string value leaves any data saved
        /// under the old string unread, because lookups then use the new key.
        /// </summary>
        public static string PreviousSound = "PreviousSound";
    }
}
