/*
 * Holds the ranking server's endpoint URLs as static strings, each marked with its HTTP method in
 * a trailing note, plus a token key string.
 */
using DG.Tweening;
using UnityEngine;


namespace DalviRia
{
    public class RankInterfaceApi
    {
        //排行榜
        //数组[page，limit][排名，游戏昵称，图片地址，关卡数，科技点，目前排名，上次排名]
        public static string GetRankInfo = "http://rank.example/gameUser/gameUserRanking";//get

        //保存游戏数据
        //数组[page，limit][游戏昵称，关卡数，科技数，性别，图片地址，钻石，红色火箭数，蓝色火箭数，主界面金心数，主界面银心数，主界面铜心数，无限挑战界面金心数，无限挑战界面银心数，无限挑战界面铜心数，刷箭次数，反弹次数，穿墙次数，获得火箭数]
        public static string UpdateRankInfo = "http://rank.example/gameUser/updateGameUser";//post

        public static string SaveUnlimitedScore = "http://rank.example/gameUser/findUserInfo";//post

        //获取服务端当前时间
        public static string GetSeverTime = "http://rank.example/common/currentTime";//get

        public static string TokenKey =  "YOUR_TOKEN_KEY";
    }  
}
