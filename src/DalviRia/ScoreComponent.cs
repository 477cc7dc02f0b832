/*
 * Tallies points for eliminated balls and turns them into level, running-total and endless-mode
 * scores, writing the totals and records to the Setting component. AddScore accumulates a
 * per-batch score and kill count in currScore and currKillSum. AddComboScore or AddEndlessScore
 * then adds a combo bonus, pushes the result into LevelDate.CurrScore and the matching totals,
 * sends a "ScoreChange" message and resets the batch through ClearScore. Start loads TotalScore
 * and HightestScore from settings, so it has to run before either is read. Record checks happen in
 * HightestScoreChange for the running total and inline in AddEndlessScore for endless mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class ScoreComponent : GameFrameworkComponent
    {
        #region 变量
        /// <summary>
        /// Points collected since the last combo call; AddScore adds to it, and ClearScore zeroes
        /// it once a combo method has used it.
        /// </summary>
        private int currScore;

        /// <summary>
        /// Kill count for the same batch; only AddEndlessScore folds it into a total.
        /// </summary>
        private int currKillSum;

        private int totalScore;
        /// <summary>
        /// The setter writes through to settings on every assignment, so each += in AddComboScore
        /// is saved; Start assigns the field directly, which loads the value without writing it
        /// back.
        /// </summary>
        public int TotalScore
        {
            get { return totalScore; }
            set
            {
                totalScore = value;
                GameEntry.Setting.SetInt(SettingKey.TotalScore, totalScore);
            }
        }


        private HightestScore hightestScore;
        /// <summary>
        /// The setter stores the object as a whole, so changes to its fields are only saved when
        /// the object is assigned back through this property.
        /// </summary>
        public HightestScore HightestScore
        {
            get { return hightestScore; }
            set
            {
                hightestScore = value;
                GameEntry.Setting.SetObject<HightestScore>(SettingKey.HighestScore, hightestScore);
            }
        }

        private int endlessTotalScore;
        /// <summary>
        /// Endless totals are kept only in memory; Start does not load them, and
        /// EndlessClearTotalScore resets them.
        /// </summary>
        public int EndlessTotalScore
        {
            get { return endlessTotalScore; }
        }

        public int endlessTotalKillSum;
        public int EndlessTotalKillSum
        {
            get { return endlessTotalKillSum; }
        }

        private int endlessHighestScore;
        /// <summary>
        /// The getter reads settings on every call instead of the field, so AddEndlessScore
        /// compares against the stored record.
        /// </summary>
        public int EndlessHighestScore
        {
            get { return GameEntry.Setting.GetInt(SettingKey.EndlesshighestScore); }
            set
            {
                endlessHighestScore = value; 
                GameEntry.Setting.SetInt(SettingKey.EndlesshighestScore, endlessHighestScore);
            }
        }


        private int endlessHightestKillSum;
        public int EndlessHightestKillSum
        {
            get { return GameEntry.Setting.GetInt(SettingKey.EndlessHightestKillSum); }
            set
            {                
                endlessHightestKillSum = value;
                GameEntry.Setting.SetInt(SettingKey.EndlessHightestKillSum, endlessHightestKillSum);
            }
        }

        private int currentEnergy;
        #endregion

        public void Start()
        {
            totalScore = GameEntry.GetComponent<SettingComponent>().GetInt(SettingKey.TotalScore);
            var hightestScoreStr = GameEntry.GetComponent<SettingComponent>().GetString(SettingKey.HighestScore);
            // The record is stored as JSON text; if parsing gives null, a new HightestScore is
            // created below so HightestScoreChange has an object to compare with.
            hightestScore = JsonUtility.FromJson<HightestScore>(hightestScoreStr);


            if (hightestScore == null)
            {
                hightestScore = new HightestScore();
            }
        }

        public void OnDestroy() { }


        /// <summary>
        /// 获取本局得分
        /// </summary>
        /// <returns></returns>
        public string GetCurrentScoreStr()
        {
            return LevelDate.CurrScore.ToString();
        }

        public int GetCurrentScore()
        {
            return LevelDate.CurrScore;
        }

        /// <summary>
        /// 给得分赋值
        /// </summary>
        /// <param name="balls"></param>
        public void AddScore(List<Ball> balls)
        {
            // Example: a normal ball, a virusStonger and a Pills item add 100 + 500 = 600 to
            // currScore and 1 + 2 = 3 kills; the Pills entry is skipped and shows no float text.
            for (var i = 0; i < balls.Count; i++)
            {
                int score = 0;
                var killSum = 0;
                if (balls[i] is Pills)
                {
                    continue;
                }
                else
                {
                    if (balls[i].BallDate.BallType == BallType.virusStonger)
                    {
                        score = 500;
                        killSum = 2;
                        //播放获得500分的飘字
                        GameEntry.Effect.FloatWord(balls[i].transform.position, 500.ToString(),0.5f,1,FloatWordType.Score);
                    }
                    else if (balls[i].BallDate.BallType == BallType.virusVariation)
                    {
                        score = 1000;
                        killSum = 3;
                        //播放获得1000分的飘字
                        GameEntry.Effect.FloatWord(balls[i].transform.position, 1000.ToString(), 0.5f, 1, FloatWordType.Score);
                    }
                    else if(balls[i].BallDate.BallType == BallType.virusBoss)
                    {
                        score = 5000;
                        killSum = 10;
                        //播放获得5000分的飘字
                        GameEntry.Effect.FloatWord(balls[i].transform.position, 5000.ToString(), 0.5f, 1, FloatWordType.Score);
                    }
                    else
                    {
                        killSum = 1;
                        score = 100;
                        //播放获得100分的飘字
                        GameEntry.Effect.FloatWord(balls[i].transform.position, 100.ToString(), 0.5f, 1, FloatWordType.Score);
                    }
                }
                currScore += score;
                currKillSum += killSum;
            }
        }
        public void ClearScore() {

            currScore = 0;
            currKillSum = 0;
        }

        /// <summary>
        /// 添加combo得分
        /// </summary>
        /// <param name="combo"></param>
        public void AddComboScore(int combo)
        {
            int gainedScore;
            if (currScore != 0)
            {
                // The bonus doubles with each combo step: with currScore 600 and combo 2,
                // gainedScore is 600 + 4 * 100 = 1000, which is added to both the level score and
                // TotalScore.
                gainedScore = currScore + (int)Math.Pow(2, combo) * 100;
                LevelDate.CurrScore += gainedScore;
                TotalScore += gainedScore;
            }
            else
            {
                // With no batch points the combo bonus is dropped entirely, but the change message
                // and the reset below still run.
                gainedScore = 0;
            }
            GameEntry.SimpleEvent.SendMsg("ScoreChange");
            ClearScore();
        }

        public void AddEndlessScore(int combo) {
            int gainedScore;
            if (currScore != 0)
            {
                gainedScore = currScore + (int)Math.Pow(2, combo) * 100;
                LevelDate.CurrScore += gainedScore;
                endlessTotalScore += gainedScore;
                endlessTotalKillSum += currKillSum;
                // The record check uses the stored endless high score; when it is beaten, the kill
                // total of the same run is saved with it, so both stored values come from one run.
                if (endlessTotalScore > EndlessHighestScore)
                {
                    EndlessHighestScore = endlessTotalScore;
                    EndlessHightestKillSum = endlessTotalKillSum;
                }

            }
            else
            {
                gainedScore = 0;
            }
            GameEntry.SimpleEvent.SendMsg("ScoreChange");
            // A second message with argument 0 is sent after every endless tally, whether or not
            // any points were gained.
            GameEntry.SimpleEvent.SendMsg("EliminateVirusSum", 0);
            ClearScore();
        }

        /// <summary>
        /// 记录最高分
        /// </summary>
        public void HightestScoreChange(int index)
        {
            // Compares the running total, not the level score; index is saved as process together
            // with the new record.
            if (TotalScore > HightestScore.score)
            {
                HightestScore.process = index;
                HightestScore.score = TotalScore;
                // Assigning the same object back triggers the property setter, and that is what
                // stores the updated record.
                HightestScore = hightestScore;
            }
        }
        /// <summary>
        /// 清除总分数
        /// </summary>
        public void ClearTotalScore() {
            TotalScore = 0;
        }
        public void EndlessClearTotalScore()
        {            
            // Only the in-memory endless totals are cleared; the stored endless records are
            // cleared by ClearEndlessHighestScore.
            endlessTotalScore = 0;
            endlessTotalKillSum = 0;
        }
        //清除最高分
        public void ClearEndlessHighestScore() {
            Debug.Log("清除最高分");
            EndlessHighestScore = 0;
            EndlessHightestKillSum = 0;

        }

    }
}
