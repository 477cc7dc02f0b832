using GameFramework.Event;

namespace DalviRia
{
    public class LevelDate
	{
        /// <summary>
        /// 颜色种类
        /// </summary>
        public static int ColorSum;
        /// <summary>
        /// 消除数量
        /// </summary>
        public static int EliminateCount;
        /// <summary>
        /// 生产数量
        /// </summary>
        public static int ProductCount;
        /// <summary>
        /// 火球减速区百分比
        /// </summary>
        public static float ReduceArea = 0.7f;
        /// <summary>
        /// 火球危险区百分比
        /// </summary>
        public static float DangerArea = 0.9f;
        /// <summary>
        /// 火球减速比率
        /// </summary>
        public static float ReduceRatio = 0.5f;
        /// <summary>
        /// 产球总数量
        /// </summary>
        public static int CustomValue;
        /// <summary>
        /// 有无字母球
        /// </summary>
        public static bool IsHaveLetter;
        /// <summary>
        /// 变强球数
        /// </summary>
        public static int StrongerCount;
        /// <summary>
        /// 变强球出现比率
        /// </summary>
        public static float StrongerRatio;
        /// <summary>
        /// 变异球数
        /// </summary>
        public static int VariationCount;
        /// <summary>
        /// 变异球出现比率
        /// </summary>
        public static float VariationRatio;
        /// <summary>
        /// boss球出现次数
        /// </summary>
        public static int UpgradeCount;
        /// <summary>
        /// 变强球出现规则--每隔多少个
        /// </summary>
        public static int EndLessStrongerCondition;
        /// <summary>
        /// 变强球出现规则--出现的百分比
        /// </summary>
        public static float EndLessStrongerRatio;
        /// <summary>
        /// 变异球出现规则--每隔多少个
        /// </summary>
        public static int EndLessVariationCondition;
        /// <summary>
        /// 变异球出现规则--出现的百分比
        /// </summary>
        public static float EndLessVariationRatio;
        /// <summary>
        /// 当前获星
        /// </summary>
        public static int CurrStar;
        /// <summary>
        /// 当前分数
        /// </summary>
        public static int CurrScore;
        /// <summary>
        /// 一星分数数
        /// </summary>
        public static int OneStarScore;
        /// <summary>
        /// 二星分数数
        /// </summary>
        public static int TwoStarScore;
        /// <summary>
        /// 三星分数数
        /// </summary>
        public static int ThreeStarScore;
        
        /// <summary>
        /// 插入后有终点青蛙死亡
        /// </summary>
        public static bool IsInsertFail;

        public static void ResetData()
        {
            LevelDate.EliminateCount = 0;
            LevelDate.ProductCount = 0;

            LevelDate.CurrScore = 0;

            LevelDate.ColorSum = 0;
            LevelDate.CustomValue = 0;
            LevelDate.IsHaveLetter = false;
            LevelDate.StrongerCount = 0;
            LevelDate.StrongerRatio = 0;
            LevelDate.VariationCount = 0;
            LevelDate.VariationRatio = 0;

            LevelDate.CurrStar = 0;
            LevelDate.CurrScore = 0;
            LevelDate.OneStarScore = 0;
            LevelDate.TwoStarScore = 0;
            LevelDate.ThreeStarScore = 0;
            LevelDate.IsInsertFail = false;

            LevelDate.EndLessStrongerCondition = 0;
            LevelDate.EndLessStrongerRatio = 0.0f;
            LevelDate.EndLessVariationCondition = 0;
            LevelDate.EndLessVariationRatio = 0.0f;
            LevelDate.UpgradeCount = 0;
        }

        public static bool IsProductFinish()
        {
            return GameDate.IsNormalGame() && ProductCount >= CustomValue;
        }
    }
}
