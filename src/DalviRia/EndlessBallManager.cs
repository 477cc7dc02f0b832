/*
 * Runs the endless-mode ball chains with one movement controller per map road. Enter prepares each
 * road, and Start waits out the intro before switching the shared state from enterLevel to
 * runningTime. Update reads that state on every frame for each road. Resurgence sends every road
 * backward and sets a flag. The flag pauses reduce-area checks until the "AllBallReturnBorn"
 * message runs ResurgenceComplete. SetEndlessInfo copies endless tuning into the static LevelDate
 * fields and the color ratio list.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using UnityEngine;

namespace DalviRia
{
    public class EndlessBallManager : BallManager
    {
        /// <summary>
        /// Cleared and released in Exit.
        /// </summary>
        List<Ball> allBallAtVicrory;

        /// <summary>
        /// True from Resurgence until ResurgenceComplete or Exit. While it is set, Update skips
        /// JudgeArriveReduceArea.
        /// </summary>
        private bool isResurgencing;
        /// <summary>
        /// Builds one EndlessBallMoveCtrl per map vertex, with the loop index as the road index.
        /// Later loops index this list by the current vertex count, so that count must not grow
        /// after construction.
        /// </summary>
        public EndlessBallManager()
        {
            ballMoveCtrl = new List<BallMoveCtrl>();
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                ballMoveCtrl.Add(new EndlessBallMoveCtrl(i));
            }
        }

        public override void Enter()
        {
            base.Enter();
            // comboCtrl is indexed by the same road index, so it needs an entry for every vertex.
            // base.Enter runs first.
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
            // EnterTime is in seconds and is converted to milliseconds, so 2.5 becomes 2500.
            // Because Start is async void, the caller does not wait. Update keeps running
            // EnterLevelHandle on every road until the state changes below.
            await GameEntry.Timer.WaitAsync((long)(GameDate.EnterTime * 1000f), ClassicGame.cts.Token);
            m_gameState = GameState.runningTime;
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                // Replaces the intro speed handling with the normal running speed on every road.
                BallMoveCtrl[i].SetSpeed(GameDate.MoveSpeed);
            }
            AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Walk, AnimaStatus.Normal);
            GameEntry.SimpleEvent.SendMsg("StartGame");
        }

        public override void FixedUpdate()
        {

        }

        public override void Update()
        {
            // A road whose RuningTimeHandle returns true ends the loop. The roads after it get no
            // handling or combo update this frame. On even frames, JudgeArriveReduceArea runs once
            // for each road reached, not once per frame.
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
                    if (Time.frameCount % 2 == 0)
                    {
                        if (isResurgencing == false)
                        {
                            JudgeArriveReduceArea();
                        }
                    }
                }
            }
        }

        public override void Exit()
        {
            base.Exit();
            if (allBallAtVicrory != null)
            {
                allBallAtVicrory.Clear();
                allBallAtVicrory = null;
            }

            isResurgencing = false;
        }

        public override void RegisterEvent()
        {
            base.RegisterEvent();
            // Paired with the matching RemoveAllMsg in UnRegisterEvent, so ResurgenceComplete is
            // not left subscribed after the manager leaves.
            GameEntry.SimpleEvent.AddMsg("AllBallReturnBorn", ResurgenceComplete);
        }
        public override void UnRegisterEvent()
        {
            base.UnRegisterEvent();
            GameEntry.SimpleEvent.RemoveAllMsg("AllBallReturnBorn", ResurgenceComplete);
        }

        /// <summary>
        /// Forces runningTime so Update keeps stepping the roads while the chains retreat at
        /// EnterSpeed.
        /// </summary>
        public override void Resurgence()
        {
            base.Resurgence();
            isResurgencing = true;
            m_gameState = GameState.runningTime;
            for (int i = 0; i < BallMoveCtrl.Count; i++)
            {
                BallMoveCtrl[i].SetSpeed(GameDate.EnterSpeed);
                BallMoveCtrl[i].SetMoveState(GameEntryExtension.MoveState.back);
            }
        }


        /// <summary>
        /// Undoes Resurgence. It clears the flag so reduce-area checks resume, then calls
        /// RecoverSpeed and sets each road moving forward.
        /// </summary>
        void ResurgenceComplete()
        {
            isResurgencing = false;
            for (int i = 0; i < BallMoveCtrl.Count; i++)
            {
                BallMoveCtrl[i].RecoverSpeed();
                BallMoveCtrl[i].SetMoveState(GameEntryExtension.MoveState.forward);
            }
        }


        /// <summary>
        /// Index i of ratioList holds the ratio for i+1 colors, so index 0 is one color and index 4
        /// is five. The list is reused, and cleared before filling, so repeated calls never add
        /// more than five entries.
        /// </summary>
        public void SetEndlessInfo(DREndlessInfo endlessInfo)
        {
            LevelDate.UpgradeCount = endlessInfo.UpgradeCount;
            LevelDate.ColorSum = endlessInfo.ColorSum;
            LevelDate.EndLessStrongerCondition = endlessInfo.StrongerCondition;
            LevelDate.EndLessStrongerRatio = endlessInfo.StrongerRatio;
            LevelDate.EndLessVariationCondition = endlessInfo.VariationCondition;
            LevelDate.EndLessVariationRatio = endlessInfo.VariationRatio;
            if (ratioList == null)
            {
                ratioList = new List<float>();
            }
            ratioList.Clear();
            ratioList.Add(endlessInfo.OneColorRatio);
            ratioList.Add(endlessInfo.TwoColorRatio);
            ratioList.Add(endlessInfo.ThreeColorRatio);
            ratioList.Add(endlessInfo.FourColorRatio);
            ratioList.Add(endlessInfo.FiveColorRatio);
        }

        public override Ball CreateBall(int roadIndex)
        {
            return ballProductCtrl.CreateEndLessBall(roadIndex, BallColor.none);
        }

        public override void HideBallList(int roadIndex, List<Ball> balls, bool isSpecial)
        {
            ballProductCtrl.HideVirusAtInsertInEndless(roadIndex, balls, isSpecial);
        }
    }
}
