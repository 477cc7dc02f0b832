/*
 * Runs the normal-level ball chains with one movement controller per map road. Enter loads the
 * current level's info into ratioList and into the static LevelDate fields. Start and Update run
 * the same intro and running phases as endless mode. Update also moves the enterReward state to
 * beginEnvirment once no balls remain. New balls are guide balls until the guide is complete.
 * Victory turns the produced ball counts into the three star score thresholds.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using UnityEngine;

namespace DalviRia
{
    class NormalBallManager : BallManager
    {
        List<Ball> allBallAtVicrory;

        /// <summary>
        /// Set in Enter. LevelInfo returns null before the first Enter.
        /// </summary>
        private DRLevelInfo levelInfo;

        private int guideBallNum;

        public DRLevelInfo LevelInfo
        {
            get { return levelInfo; }
        }

        public NormalBallManager()
        {
            ballMoveCtrl = new List<BallMoveCtrl>();
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                ballMoveCtrl.Add(new NormalBallMoveCtrl(i));
            }
        }

        public override void Enter()
        {
            base.Enter();
            levelInfo = GameEntry.Level.GetCurrLevelInfo();
            // A new list is built on each Enter. Index i holds the ratio for i+1 colors.
            ratioList = new List<float>();
            ratioList.Add(levelInfo.OneColorRatio);
            ratioList.Add(levelInfo.TwoColorRatio);
            ratioList.Add(levelInfo.ThreeColorRatio);
            ratioList.Add(levelInfo.FourColorRatio);
            ratioList.Add(levelInfo.FiveColorRatio);

            LevelDate.ColorSum = levelInfo.ColorSum;
            // CustomValue is the production target that LevelDate.IsProductFinish compares
            // ProductCount against.
            LevelDate.CustomValue = levelInfo.CustomValue;
            LevelDate.StrongerCount = levelInfo.StrongerCount;
            LevelDate.StrongerRatio = levelInfo.StrongerRatio;
            LevelDate.VariationCount = levelInfo.VariationCount;
            LevelDate.VariationRatio = levelInfo.VariationRatio;
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                BallMoveCtrl[i].Enter(GameDate.MoveSpeed);
                comboCtrl[i].Enter();
            }
            ballProductCtrl.Enter();
        }

        public override async void Start()
        {
            m_gameState = GameState.enterLevel;
            await GameEntry.Timer.WaitAsync((long)(GameDate.EnterTime * 1000f), ClassicGame.cts.Token);
            m_gameState = GameState.runningTime;
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                BallMoveCtrl[i].SetSpeed(GameDate.MoveSpeed);
            }
            AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Walk, AnimaStatus.Normal);
            GameEntry.SimpleEvent.SendMsg("StartGame");
        }

        public override void Update()
        {
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                if (m_gameState == GameState.enterLevel)
                {
                    BallMoveCtrl[i].EnterLevelHandle();
                }
                else if (m_gameState == GameState.runningTime)
                {
                    if (BallMoveCtrl[i].RuningTimeHandle())
                    {
                        break;
                    }
                    comboCtrl[i].FixedUpdate();
                    // There is no resurgence flag here, so reduce-area checks run on every even
                    // frame for each road reached.
                    if (Time.frameCount % 2 == 0)
                    {
                        JudgeArriveReduceArea();
                    }
                }
                else
                {
                    // This runs inside the per-road loop, but only the first pass changes the
                    // state. Other states do nothing.
                    switch (m_gameState)
                    {
                        case GameState.enterReward:
                            if (ballProductCtrl.AllBalls.Count == 0)
                            {
                                m_gameState = GameState.beginEnvirment;
                            }
                            break;
                    }
                }
            }
        }

        public override void FixedUpdate()
        {

        }

        public override void Exit()
        {
            base.Exit();
            if (allBallAtVicrory != null)
            {
                allBallAtVicrory.Clear();
                allBallAtVicrory = null;
            }
        }

        public override Ball CreateBall(int roadIndex)
        {
            // Until the guide marks the virus step complete, balls come from CreateGuideBall
            // instead of normal production.
            if (GameEntry.Guide.IsCompleteVirus)
            {
                return ballProductCtrl.CreateBall(roadIndex, BallColor.none);
            }
            else
            {
                return ballProductCtrl.CreateGuideBall(roadIndex);
            }
        }

        public override void HideBallList(int roadIndex, List<Ball> balls, bool isSpecial)
        {
            ballProductCtrl.HideVirusAtInsertInNormal(roadIndex, balls, isSpecial);
        }

        public override void Victory()
        {
            base.Victory();
            // Regular balls score 100, stronger 500, variation 1000 and boss 5000. With
            // CustomValue 50, 5 stronger, 2 variation and 1 boss: (50-8)*100=4200, plus 2500, 2000
            // and 5000, gives one star at 11700. Two stars then need 15700 and three need 19700.
            int normalScore = ((LevelDate.CustomValue - (BallProductCtrl.StrongerCount + BallProductCtrl.VariationCount + BallProductCtrl.BossCount))) * 100;
            int strongerScore = BallProductCtrl.StrongerCount * 500;
            int variationScore = BallProductCtrl.VariationCount * 1000;
            int bossScore = BallProductCtrl.BossCount * 5000;
            LevelDate.OneStarScore = normalScore + strongerScore + variationScore + bossScore;
            LevelDate.TwoStarScore = LevelDate.OneStarScore + 4000;
            LevelDate.ThreeStarScore = LevelDate.OneStarScore + 8000;
        }
    }
}
