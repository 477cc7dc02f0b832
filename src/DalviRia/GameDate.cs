/*
 * Global, mutable static state shared across the game. It holds chain-movement and effect tuning
 * values such as distances, times and speeds, along with session counters, test switches and
 * sign-in data. Any code can read or overwrite these at any time, and every run starts from the
 * defaults shown. Ball reads MinDistance for its exit, chain-break and end thresholds, and
 * MaskRadius for its mask check.
 */
using System;
using DG.Tweening;


namespace DalviRia {
    /// <summary>
    /// Every member is static. Nothing creates an instance, and values persist until they are
    /// assigned again.
    /// </summary>
    public class GameDate {
        //正常游戏
        public static int            GameId = 0;
        //复活币
        public static int            ResurgenceCoin = 2;
        
        //两球之间的最小间距百分比
        public static float          InsertDistance =0.8f;    
        //两球之间最小间距的百分比 小于该距离弹出的球将会不断后移
        public static float          MinDistance = 0.8f;
        //定义球的消除时间
        public static float          ComboTime = 0.8f;    
        //停止时间
        public static float          StopTime = 1.5f;      
        //后移距离
        public static float          BackDistance = 3f;   
        //减速时间
        public static float          ReduceTime = 3f;
        //减速后暂停的时间
        public static float          PauseTime = 3f;
        //减速的比例
        public static float          ReduceRate = 0.5f;
        //静态爆炸的爆炸范围
        public static float          BoomDistance = 2f;
        //球的插球间隔时间，为发射间隔时间的一部分
        public static float          InsertTime = 0.05f;
        //捆绑药丸最大长度
        public static float          PillMaxDis =30f;
        //定义撞击时球的死亡时间
        public static float          AnimaDeathTime = 0.5f;
        //定义火球的碰撞特效时间
        public static float          FireInsertTime = 0.2f;
        //回弹时间
        public static float          BackBornTime = 1.5f;
        //回弹前进速度
        public static float          MoveSpeed = 0.9f;
        //连锁回弹的速度
        public static float          ChainBackSpeed = 15f;
        //火球速度
        public static float          FireSpeed = 40f;
        //进场时间
        public static float          EnterTime = 1.5f;
        //进场速度
        public static float          EnterSpeed = 15f;
        //奖励进场速度
        public static float          RewardEnterSpeed = 5;
        //失败音乐播放时 右侧球滚动时间
        public static float          FailDiscoTime = 3.5f;
        //碰撞幅度
        public static float          HitA = 2;
        //碰撞速度
        public static float          HitSpeed = 0.05f;
        //技能蓄力时间
        public static float          AccumulateTime = 8;

        /// <summary>
        /// Ball.IsUnderMask uses this as the largest distance from a mask position at which a ball
        /// is counted.
        /// </summary>
        public static float          MaskRadius = 0.8f;

        public static bool           IsSwitch = true;

        public static float          MusicFadeTime = 1.0f;

        //获取金币效果数量
        public static int            CoinEffectSum = 5;
        //是否需要签到界面
        public static bool           IsNeedSignForm = true;
        //Youmeng 升级次数
        public static int            PowerUpdateSum = 0;
        //Test 签到
        public static int            TestSignNum =0;
        //Test 重置关卡
        public static bool           TestReSetLevel =true;


        //Test 必定命中
        public static bool           TestMustHit = false;
        //Test 转盘信息
        public static int            TestTurnTableId = 0;
        //Test 开启所有关卡
        public static bool           TestLevelUnLock = false;

        /// <summary>
        /// Returns true only when GameId is 0, its default. Any other value makes this false.
        /// </summary>
        public static bool           IsNormalGame()
        {   
            if(GameId == 0)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// The file imports System but not UnityEngine, so Object here is System.Object.
        /// </summary>
        public static Object EndlessData;


        /// <summary>
        /// These session fields have no initialisers. They start at 0, null or false until some
        /// code assigns them.
        /// </summary>
        public static int            TotalScore;
        public static int            TotalAdSum;
        public static int            RemainAdSum;
        public static int            FeverSum;
        public static string         BoughtBuffStr;
        public static bool           IsOpenChoseLevelForm;

        public static bool           IsThroughNewProcess;

        public static float          CutOutRatio;

        /// <summary>
        /// Until it is assigned, this holds default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public static DateTime       LastSignInTime;

        public static bool           IsNewDay;



        

    }
}
