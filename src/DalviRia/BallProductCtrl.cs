/*
 * Creates, tracks and removes the balls on the map's roads, for both normal and endless play.
 * Enter must run before any creation call, because it builds the shared lists and one queue of
 * waiting balls per road; Leave clears them and resets every counter. Each creation path takes a
 * fresh entity id and hands off to ShowBall or ShowEndLessBall. Those pick the concrete entity
 * type, spawn it synchronously and record it in allBalls and allColor, and in normalList unless it
 * is a pill. The hide paths undo that bookkeeping, and the async ones first wait out a death
 * animation.
 */
using System.Collections.Generic;
using UnityGameFramework.Runtime;
using UnityEngine;
using System;
using System.Threading;
using LitJson;

namespace DalviRia
{
    public class BallProductCtrl
    {
        BallManager ballManager;
        /// <summary>
        /// Holds every ball spawned through ShowBall or ShowEndLessBall, pills included. HideBall
        /// removes entries, so its count drives the victory check and the break-effect check.
        /// </summary>
        List<Ball> allBalls;//此刻街上真实球的总数
        /// <summary>
        /// Live ball count per color, raised on spawn and lowered in HideBall. A key is removed
        /// when its count reaches zero, so ContainsKey means at least one live ball of that color.
        /// </summary>
        Dictionary<BallColor, int> allColor;
        /// <summary>
        /// Non-pill balls that may still be turned into a breaking or letter ball. A converted or
        /// hidden ball is removed from this list, so it is not picked again.
        /// </summary>
        List<Ball> normalList;
        public List<Ball> AllBalls
        {
            get { return allBalls; }
        }

        public Dictionary<BallColor, int> AllColor
        {
            get { return allColor; }
        }
        /// <summary>
        /// key 出生点编号，值 出生点的球
        /// </summary>
        List<List<Ball>> outBalls;//出生点外面的球
        /// <summary>
        /// One list per map vertex, created in Enter. CreateBall and CreateEndLessBall take from
        /// the end of a road's list before generating a new color, so the last entry added is
        /// respawned first.
        /// </summary>
        public List<List<Ball>> OutBalls
        {
            get { return outBalls; }
            set { outBalls = value; }
        }

        /// <summary>
        /// maxSum is the length of the current same-color run, and colorRunCount is the number of
        /// balls already made in it. Both start at zero, so the first generated ball picks a new
        /// color.
        /// </summary>
        int maxSum;
        int colorRunCount;
        BallColor currColor;


        //变异球统计
        int strongerCount;
        /// <summary>
        /// These totals cap how many stronger, variation and boss balls one normal session can
        /// roll. Leave resets them.
        /// </summary>
        int variationCount;
        int bossCount;

        //无尽模式统计
        int endLessStrongerCount;
        /// <summary>
        /// The endless counters count non-pill spawns since their last trigger, rather than totals.
        /// </summary>
        int endLessVariationCount;
        int endLessUpgradeCount;
        public int StrongerCount
        {
            get { return strongerCount; }
        }
        public int VariationCount
        {
            get { return variationCount; }
        }
        public int BossCount
        {
            get { return bossCount; }
        }

        /// <summary>
        /// guideArrayIndex selects the current guide color segment, and guideIndex counts the balls
        /// already made in it.
        /// </summary>
        int guideArrayIndex;
        int guideIndex;
        public BallProductCtrl()
        {
            // Reads the shared BallManager once at construction, so GameBulletinBord.BallManager
            // must already be set.
            ballManager =GameBulletinBord. BallManager;
        }
        public void Enter()
        {
            allBalls = new List<Ball>();
            normalList = new List<Ball>();
            outBalls = new List<List<Ball>>();
            // Creates one empty queue per map vertex, so any roadIndex passed later must be below
            // GetVertexCount().
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                outBalls.Add(new List<Ball>());
            }
            allColor = new Dictionary<BallColor, int>();
        }
        public void Leave()
        {
            maxSum = 0;
            colorRunCount = 0;
            strongerCount = 0;
            variationCount = 0;
            endLessUpgradeCount = 0;
            bossCount = 0;
            endLessVariationCount = 0;
            endLessStrongerCount = 0;
            guideIndex = 0;
            guideArrayIndex = 0;
            // The lists are set to null here, so Enter must run again before any further creation
            // or hide call.
            if (allBalls != null)
            {
                allBalls.Clear();
                allBalls = null;
            }
            if (normalList != null)
            {
                normalList.Clear();
                normalList = null;
            }
            if (outBalls != null)
            {
                outBalls.Clear();
                outBalls = null;
            }
            if (allColor != null)
            {
                allColor.Clear();
                allColor = null;
            }
        }

        public void ProductBreakingBall()
        {
            if (normalList.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so the index stays
                // within normalList.
                int index = UnityEngine.Random.Range(0, normalList.Count);
                (normalList[index] as Virus).BreakingBall();
                normalList.Remove(normalList[index]);
            }
        }
        /// <summary>
        /// A value of -1 produces a letter ball unless one already exists. Any other value is
        /// passed to TestBreakingBall on a random eligible ball.
        /// </summary>
        public void TestProductBreakingBall(int i)
        {
            if (i == -1)
            {
                if (!LevelDate.IsHaveLetter)
                {
                    ProductFever();

                }
            }
            else
            {
               
                if (normalList.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, normalList.Count);
                    (normalList[index] as Virus).TestBreakingBall(i);
                    normalList.Remove(normalList[index]);
                }
            }
        }
        /// <summary>
        /// Sets IsHaveLetter before converting the ball. That flag blocks further letter balls
        /// until ComboCtrl's Fever handler clears it.
        /// </summary>
        public void ProductFever()
        {
            if (normalList.Count > 0)
            {
                LevelDate.IsHaveLetter = true;
                int index = UnityEngine.Random.Range(0, normalList.Count);
                normalList[index].BallDate.SetLetter(true);
                (normalList[index] as Virus).ProductFever(false);
                normalList.Remove(normalList[index]);
            }
        }
        /// <summary>
        /// A ballColor other than none overrides the color of this ball only. currColor is not
        /// changed, but the ball still counts toward the current run.
        /// </summary>
        public Ball CreateBall(int roadIndex, BallColor ballColor = BallColor.none)
        {
            Ball ball = null;
            BallDate ballDate = null;
            int id = GameEntry.Entity.GenerateSerialId();
            // A waiting ball for this road is respawned first, keeping its type, color, letter
            // flag and pill flag under the new id. The run counters are not touched on this path.
            if (outBalls[roadIndex].Count > 0)
            {
                int index = outBalls[roadIndex].Count - 1;
                Ball outBall = outBalls[roadIndex][index];
                ballDate = new BallDate(id, outBall.BallDate.BallType, outBall.BallDate.BallColor, roadIndex, outBall.BallDate.IsLetter, outBall.BallDate.IsPill);
                ball = ShowBall(id, ballDate.BallType, ballDate.BallColor, ballDate, ballDate.IsPill);
                outBalls[roadIndex].RemoveAt(index);
            }
            else
            {
                // Starts a new run: picks a color, then draws the next run length from the five
                // RatioList weights.
                if (colorRunCount >= maxSum)
                {
                    colorRunCount = 0;
                    int  colorValue;
                    // With int arguments the upper bound is excluded, so a ColorSum of 4 yields 1
                    // to 4. A non-empty TestForm.modelList replaces that range with one of its own
                    // entries.
                    if (TestForm.modelList == null || TestForm.modelList.Count == 0)
                    {
                        //拿普通色
                        colorValue = UnityEngine.Random.Range(1, (1 + LevelDate.ColorSum));
                    }
                    else
                    {
                        colorValue = TestForm.modelList[UnityEngine.Random.Range(0, TestForm.modelList.Count)];
                    }
                    currColor = (BallColor)colorValue;
                    ballDate = new BallDate(id, BallType.normal, currColor, roadIndex);
                    // GetRate turns the weights into a run length from 1 to 5, or 0 when the draw
                    // is not below their sum. A maxSum of 0 makes the next call start a new run
                    // again.
                    float[] array = new float[5] { ballManager.RatioList[0], ballManager.RatioList[1], ballManager.RatioList[2], ballManager.RatioList[3], ballManager.RatioList[4] };
                    maxSum = GetRate(array, 1);
                }
                else
                {
                    ballDate = new BallDate(id, BallType.normal, currColor, roadIndex);
                }

                if (ballColor == BallColor.none)
                {
                    ball = ShowBall(id, BallType.normal, currColor, ballDate);
                }else
                {
                    ballDate.ChangeBallColor(ballColor);
                    ball = ShowBall(id, BallType.normal, ballColor, ballDate);
                }
                colorRunCount++;
            }
            // Both paths place the ball at the road's birth position.
            ball.CachedTransform.position = GameEntry.Map.GetBornPos(roadIndex);
            return ball;
        }
        /// <summary>
        /// Guide balls follow a fixed color sequence in four segments. guideIndex is counted
        /// against GuideMaxSumArray for the current segment.
        /// </summary>
        public Ball CreateGuideBall(int roadIndex)
        {
            BallDate ballDate = null;
            int id = GameEntry.Entity.GenerateSerialId();
            // Example with a limit of 3 for every segment: the first three calls move guideIndex
            // from 0 to 1, 2 and 3. The fourth call sees 3 >= 3, moves to segment 1 and sets
            // guideIndex to 1, because that call's ball already belongs to the new segment.
            if (guideIndex >= GameEntry.Guide.GuideMaxSumArray[guideArrayIndex])
            {
                guideArrayIndex++;
                guideIndex = 1;
                // Once the fourth segment is done, the guide is marked complete and this call
                // falls back to CreateBall for a normal ball.
                if (guideArrayIndex >= 4)
                {
                    GameEntry.Guide.CompleteVirus();
                    return  CreateBall(roadIndex);
                }
            }else
            {
                guideIndex++;
            }
                ballDate = new BallDate(id, BallType.normal, (BallColor)GameEntry.Guide .GuideColorIndexArray[guideArrayIndex], roadIndex);
                Ball ball = ShowBall(id, BallType.normal, (BallColor)GameEntry.Guide.GuideColorIndexArray[guideArrayIndex], ballDate);
                ball.CachedTransform.position = GameEntry.Map.GetBornPos(roadIndex);
                return ball;
        }

        /// <summary>
        /// Roulette selection over cumulative weights, returning a 1-based slot. With rate {0.2,
        /// 0.3, 0.5, 0, 0} and a draw of 0.45, the sum passes 0.2 and then reaches 0.5, which
        /// exceeds 0.45, so it returns 2. It returns 0 only when the draw is not below the total of
        /// the weights.
        /// </summary>
        private int GetRate(float[] rate, float total)
        {
            float randomNumber = UnityEngine.Random.Range(0f, total);
            float sum = 0;
            for (int i = 0; i < rate.Length; i++)
            {
                sum = sum + rate[i];
                if (randomNumber < sum)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reward balls use only the given colors, and each new run lasts exactly 5 balls. colors
        /// must be non-empty for the index draw.
        /// </summary>
        public Ball CreateRewardBall(List<BallColor> colors)
        {
            Ball ball = null;
            BallDate ballDate = null;
            int id = GameEntry.Entity.GenerateSerialId();
            if (colorRunCount >= maxSum)
            {
                colorRunCount = 0;
                currColor = colors[UnityEngine.Random.Range(0, colors.Count)];
                // The road index is fixed at 0, so every reward ball spawns at road 0's birth
                // position.
                ballDate = new BallDate(id, BallType.normal, currColor, 0);
                maxSum = 5;
            }
            else
            {
                ballDate = new BallDate(id, BallType.normal, currColor, 0);
            }
            ball = ShowBall(id, BallType.normal, currColor, ballDate);
            colorRunCount++;
            ball.CachedTransform.position = GameEntry.Map.GetBornPos(ball.BallDate.RoadIndex);
            return ball;
        }

        /// <summary>
        /// Marks the data as a pill and gives it a new id, so it takes ShowBall's pill path. That
        /// path skips the boss and variant rolls, the normalList entry and the ProductCount
        /// increment.
        /// </summary>
        public Ball InsertBall( BallDate ballDate)
        {
            int id = GameEntry.Entity.GenerateSerialId();
            ballDate.SetPill(true);
            ballDate.SetId(id);
            return ShowBall(id, ballDate.BallType, ballDate.BallColor, ballDate, true);
        }

        /// <summary>
        /// Recolors the existing data to the fire ball's color and respawns it under a new id.
        /// Because ShowBall is called without the pill flag, the ball goes through the non-pill
        /// path, so it can roll a boss or variant and adds to ProductCount again.
        /// </summary>
        public Ball DyeBall(FireBall fireBall, BallDate virusDate)
        {
            int id = GameEntry.Entity.GenerateSerialId();
            virusDate.ChangeBallColor(fireBall.BallDate.BallColor);
            virusDate.SetId(id);
            return ShowBall(id, virusDate.BallType, virusDate.BallColor, virusDate);
        }

        /// <summary>
        /// The checks run in the order boss, stronger, variation, normal, and each later check runs
        /// only when the earlier ones fail. A stronger hit therefore also skips the variation roll
        /// and leaves its counter unchanged.
        /// </summary>
        Ball ShowBall(int id, BallType ballType, BallColor ballColor, BallDate ballDate, bool isPill = false)
        {
            Ball ball;
            if (!isPill)
            {
                if (IsBeginBoss())
                {
                    ballDate.ChangeBallType(BallType.virusBoss);
                    // The level process, from 1 to 6, sets the boss color. For any other value the
                    // color passed in is kept, but the material is still loaded by process number.
                    switch (GameEntry.Level.CurProcess)
                    {
                        case 1:
                            ballDate.ChangeBallColor(BallColor.blue);
                            ballColor = BallColor.blue;
                            break;
                        case 2:
                            ballDate.ChangeBallColor(BallColor.red);
                            ballColor = BallColor.red;
                            break;
                        case 3:
                            ballDate.ChangeBallColor(BallColor.yellow);
                            ballColor = BallColor.yellow;
                            break;
                        case 4:
                            ballDate.ChangeBallColor(BallColor.green);
                            ballColor = BallColor.green;
                            break;
                        case 5:
                            ballDate.ChangeBallColor(BallColor.purple);
                            ballColor = BallColor.purple;
                            break;
                        case 6:
                            ballDate.ChangeBallColor(BallColor.white);
                            ballColor = BallColor.white;
                            break;
                    }
                    Material mat = GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetMaterialAsset(string.Format("Virus/boss_{0}", GameEntry.Level.CurProcess)), null) as Material;
                    // The material is instantiated, so this boss's data holds its own copy rather
                    // than the loaded asset.
                    ballDate.SetModelMaterial(UnityEngine.Object.Instantiate(mat));
                    ballDate.SetBossLevel(GameEntry.Level.CurProcess);
                    ball = (Ball)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(VirusBoss), AssetUtility.GetBossAsset(), ballColor.ToString(), ballDate)).Logic;
                    // The tip index is the color value times 4, minus an offset per kind. For a
                    // color value of 2, a boss sends 7, a stronger ball 5 and a variation ball 6.
                    GameEntry.SimpleEvent.SendMsg("IllsurateTip", IllustrateType.Virus, (int)ballColor * 4 - 1);
                }
                else if (IsBeginStronger())
                {
                    ballDate.ChangeBallType(BallType.virusStonger);
                    ball = (Ball)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Stronger), AssetUtility.GetJsAsset(ballType, ballColor), ballColor.ToString(), ballDate)).Logic;
                    GameEntry.SimpleEvent.SendMsg("IllsurateTip", IllustrateType.Virus, (int)ballColor * 4 - 3);
                }
                else if (IsBeginVariation())
                {
                    ballDate.ChangeBallType(BallType.virusVariation);
                    ball = (Ball)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Variation), AssetUtility.GetJsAsset(ballType, ballColor), ballColor.ToString(), ballDate)).Logic;
                    GameEntry.SimpleEvent.SendMsg("IllsurateTip", IllustrateType.Virus, (int)ballColor * 4 - 2);
                }
                else
                {
                    ball = (Ball)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Normal), AssetUtility.GetJsAsset(ballType, ballColor), ballColor.ToString(), ballDate)).Logic;
                }
                // Only non-pill balls become eligible for conversion and count toward
                // ProductCount.
                normalList.Add(ball);
                LevelDate.ProductCount++;
            }
            else
            {
                string modelName = "";
                // Double-color pills use the capsule model, and every other pill type uses the
                // plain pill model.
                if (ballType == BallType.pillDoubleColor)
                {
                    modelName = AssetUtility.GetPillAsset("capsule");
                }
                else
                {
                    modelName = AssetUtility.GetPillAsset("pill");
                }
                ball = (Pills)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Pills), modelName, ballColor.ToString(), ballDate)).Logic;
            }

            allBalls.Add(ball);

            // The tally uses ballColor, which the boss branch overwrites, so allColor matches the
            // color actually shown.
            if (!allColor.ContainsKey(ballColor))
            {
                allColor.Add(ballColor, 1);
            }else
            {
                allColor[ballColor]++;
            }

            return ball;
        }

        /// <summary>
        /// Draws a new random value on every call, but succeeds only while the level's cap is not
        /// reached. The counter grows only on success.
        /// </summary>
        bool IsBeginStronger()
        {
            float random = UnityEngine.Random.Range(0f, 1f);
            if (strongerCount < LevelDate.StrongerCount && random <LevelDate.StrongerRatio)
            {
                strongerCount++;
                return true;
            }
            return false;
        }
        bool IsBeginVariation()
        {
            float random = UnityEngine.Random.Range(0f, 1f);
            if (variationCount < LevelDate.VariationCount && random < LevelDate.VariationRatio)
            {
                variationCount++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies only in normal games and at most once per Enter–Leave cycle, because bossCount
        /// is reset only in Leave. On a boss level, the first non-pill ball shown becomes the boss.
        /// </summary>
        bool IsBeginBoss()
        {
            if (!GameDate.IsNormalGame())
                return false;
            if (GameEntry.Level.GetCurrLevelInfo().IsBossLevel && bossCount <= 0)
            {
                bossCount++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts the death animation and effect at once, but hides the ball only after
        /// AnimaDeathTime seconds. That time is converted to milliseconds and waited under
        /// ClassicGame.cts.
        /// </summary>
        public async void HideVirusWithDeathAni(int roadIndex, Ball ball)
        {
            ball.ChangeAnimationState(JsAnimaState.Death, AnimaStatus.Normal);
            GameEntry.Effect.VirusDeath(ball.Id, ballManager.GetComboCount(roadIndex));
            var token = ClassicGame.cts.Token;
            await GameEntry.Timer.WaitAsync((long)(GameDate.AnimaDeathTime * 1000), token);
            HideBall(ball, ball.BallDate.BallColor);
        }

        public async void HideVirusAtInsertInNormal(int roadIndex, List<Ball> balls, bool isSpecial)
        {
            AnimationHelper.BallsChangeAni(balls, JsAnimaState.Death, AnimaStatus.Normal);
            GameEntry.Effect.VirusListDeath(balls, ballManager.GetComboCount(roadIndex));
            // Each Virus in the group adds to EliminateCount and updates the road progress as a
            // fraction. For example, 30 eliminated against a CustomValue of 60 gives 0.5.
            for (int i = 0; i < balls.Count; i++)
            {
                if ((balls[i] as Virus))
                {
                    LevelDate.EliminateCount++;
                    GameEntry.Map.SetRoadProcess(LevelDate.EliminateCount * 1f / LevelDate.CustomValue);
                }
                if (balls[i].BallDate.IsChange)
                {
                    GameEntry.Effect.EliminateBreakVirus(balls[i].CachedTransform.position, balls[i].BallDate.BallType.ToString());
                    (balls[i] as Virus).HideBreak();
                }
                if (balls[i].BallDate.IsLetter)
                {
                    GameEntry.Effect.EliminateFever(balls[i].CachedTransform.position, GameDate.FeverSum);
                    (balls[i] as Virus).HideFever();
                }

                
            }
            AnimationHelper.NonFirstBallChangeAni(roadIndex, JsAnimaState.Sleep);
            // Balls are removed from normalList before the wait, so dying balls cannot be picked
            // for conversion during the animation.
            RemoveListInNormal(balls);
            var token = ClassicGame.cts.Token;
            await GameEntry.Timer.WaitAsync((long)(GameDate.AnimaDeathTime * 1000), token);
            // Break effects of changed balls are queued on their road only after the animation
            // ends.
            for (int i = 0; i < balls.Count; i++)
            {
                if (balls[i].BallDate.IsChange)
                {
                    ballManager.AddBreak(roadIndex, (int)balls[i].BallDate.BallType);
                }
            }
            // Hiding also clears the passed list.
            HideBallList(balls);
            // Victory needs both the elimination target and an empty board. The early return means
            // RemoveBreakEffect is not sent in that case.
            if (LevelDate.EliminateCount >= LevelDate.CustomValue && allBalls.Count == 0)
            {
                GameEntry.SimpleEvent.SendMsg("Victory");
                return;
            }
            // With at most one ball left, pending break effects are cleared through the
            // RemoveBreakEffect message, which ComboCtrl handles.
            if (allBalls.Count <= 1)
            {
                GameEntry.SimpleEvent.SendMsg("RemoveBreakEffect");
            }
        }

        /// <summary>
        /// Follows the normal-mode flow, but without elimination counting, break or letter effects,
        /// or the victory check.
        /// </summary>
        public async void HideVirusAtInsertInEndless(int roadIndex, List<Ball> balls, bool isSpecial)
        {
            AnimationHelper.BallsChangeAni(balls, JsAnimaState.Death, AnimaStatus.Normal);
            GameEntry.Effect.VirusListDeath(balls, ballManager.GetComboCount(roadIndex));
            AnimationHelper.NonFirstBallChangeAni(roadIndex, JsAnimaState.Sleep);
            RemoveListInNormal(balls);
            var token = ClassicGame.cts.Token;
            await GameEntry.Timer.WaitAsync((long)(GameDate.AnimaDeathTime * 1000), token);
            for (int i = 0; i < balls.Count; i++)
            {
                if (balls[i].BallDate.IsChange)
                {
                    ballManager.AddBreak(roadIndex, (int)balls[i].BallDate.BallType);
                }
            }
            HideBallList(balls);
            if (allBalls.Count <= 1)
            {
                GameEntry.SimpleEvent.SendMsg("RemoveBreakEffect");
            }
        }

        /// <summary>
        /// Plays the end effect on every ball, then hides them all after 200 ms.
        /// </summary>
        public async void HideAllBallsWitchEffect()
        {
            GameEntry.Effect.VirusDeathAfterEnd(allBalls);
            var token = ClassicGame.cts.Token;
            await GameEntry.Timer.WaitAsync(200, token);
            HideAllBalls();
        }
        public void HideAllBalls()
        {
            HideBallList(allBalls, true);
        }

        /// <summary>
        /// Detaches each ball from its neighbours before hiding it, then clears the passed list.
        /// </summary>
        public void HideBallList(List<Ball> needHide, bool isAllBallList = false)
        {
            for (int i = 0; i < needHide.Count; i++)
            {
                needHide[i].SetNext(null);
                needHide[i].SetPre(null);
                HideBall(needHide[i], needHide[i].BallDate.BallColor);
                // When the passed list is allBalls itself, HideBall removes the current entry and
                // shifts the rest down. i-- keeps the index in place so no ball is skipped, and
                // the loop ends when the list is empty.
                if (isAllBallList)
                {
                    i--;
                }
            }
            needHide.Clear();
        }

        /// <summary>
        /// Undoes ShowBall's bookkeeping. ballColor must be the color the ball was tallied under,
        /// or allColor drifts.
        /// </summary>
        public void HideBall(Ball ball, BallColor ballColor)
        {
            GameEntry.Entity.HideEntity(ball.Entity);
            allBalls.Remove(ball);

            if (allColor.ContainsKey(ballColor))
            {
                allColor[ballColor]--;
                if (allColor[ballColor] <= 0)
                {
                    allColor.Remove(ballColor);
                }
            }
            if (normalList.Contains(ball))
                normalList.Remove(ball);
        }


        private void RemoveListInNormal(List<Ball> balls)
        {
            for (int i = 0; i < balls.Count; i++)
            {
                if (normalList.Contains(balls[i]))
                    normalList.Remove(balls[i]);
            }
        }

        /// <summary>
        /// Triggers Detoxify on the first VirusBoss found and stops, so at most one boss is
        /// affected per call.
        /// </summary>
        public void DetoxifyBossSkill()
        {
            for (int i = 0; i < allBalls.Count; i++)
            {
                if ((allBalls[i] as VirusBoss) != null)
                {
                    (allBalls[i] as VirusBoss).SkillCtrl.Detoxify();
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same respawn and color-run logic as CreateBall, but spawns through
        /// ShowEndLessBall.
        /// </summary>
        public Ball CreateEndLessBall(int roadIndex, BallColor ballColor = BallColor.none)
        {
            Ball ball = null;
            BallDate ballDate = null;
            int id = GameEntry.Entity.GenerateSerialId();
            if (outBalls[roadIndex].Count > 0)
            {
                int index = outBalls[roadIndex].Count - 1;
                Ball outBall = outBalls[roadIndex][index];
                ballDate = new BallDate(id, outBall.BallDate.BallType, outBall.BallDate.BallColor, roadIndex, outBall.BallDate.IsLetter, outBall.BallDate.IsPill);
                ball = ShowEndLessBall(id, ballDate.BallType, ballDate.BallColor, ballDate, ballDate.IsPill);
                outBalls[roadIndex].RemoveAt(index);
            }
            else
            {
                if (colorRunCount >= maxSum)
                {
                    colorRunCount = 0;
                    int colorValue;
                    if (TestForm.modelList == null || TestForm.modelList.Count == 0)
                    {
                        //拿普通色
                        colorValue = UnityEngine.Random.Range(1, (1 + LevelDate.ColorSum));
                    }
                    else
                    {
                        colorValue = TestForm.modelList[UnityEngine.Random.Range(0, TestForm.modelList.Count)];
                    }
                    currColor = (BallColor)colorValue;
                    ballDate = new BallDate(id, BallType.normal, currColor, roadIndex);
                    float[] array = new float[5] { ballManager.RatioList[0], ballManager.RatioList[1], ballManager.RatioList[2], ballManager.RatioList[3], ballManager.RatioList[4] };
                    maxSum = GetRate(array, 1);
                }
                else
                {
                    ballDate = new BallDate(id, BallType.normal, currColor, roadIndex);
                }

                if (ballColor == BallColor.none)
                {
                    ball = ShowEndLessBall(id, BallType.normal, currColor, ballDate);
                }
                else
                {
                    ballDate.ChangeBallColor(ballColor);
                    ball = ShowEndLessBall(id, BallType.normal, ballColor, ballDate);
                }
                colorRunCount++;
            }
            ball.CachedTransform.position = GameEntry.Map.GetBornPos(roadIndex);
            return ball;
        }

        /// <summary>
        /// Endless spawns never produce a boss. Every non-pill spawn advances all three endless
        /// counters and may raise an upgrade.
        /// </summary>
        Ball ShowEndLessBall(int id, BallType ballType, BallColor ballColor, BallDate ballDate, bool isPill = false)
        {
            Ball ball;
            if (!isPill)
            {
                if (IsBeginEndLessStronger())
                {
                    ballDate.ChangeBallType(BallType.virusStonger);
                    ball = (Ball)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Stronger), AssetUtility.GetJsAsset(ballType, ballColor), ballColor.ToString(), ballDate)).Logic;
                }
                else if (IsBeginEndLessVariation())
                {
                    ballDate.ChangeBallType(BallType.virusVariation);
                    ball = (Ball)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Variation), AssetUtility.GetJsAsset(ballType, ballColor), ballColor.ToString(), ballDate)).Logic;
                }
                else
                {
                    ball = (Ball)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Normal), AssetUtility.GetJsAsset(ballType, ballColor), ballColor.ToString(), ballDate)).Logic;
                }
                normalList.Add(ball);
                LevelDate.ProductCount++;
                endLessStrongerCount++;
                endLessVariationCount++;
                endLessUpgradeCount++;
                JudgeIsArriveUpgrade();
            }
            else
            {
                string modelName = "";
                if (ballType == BallType.pillDoubleColor)
                {
                    modelName = AssetUtility.GetPillAsset("capsule");
                }
                else
                {
                    modelName = AssetUtility.GetPillAsset("pill");
                }
                ball = (Pills)((Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Pills), modelName, ballColor.ToString(), ballDate)).Logic;
            }

            allBalls.Add(ball);

            if (!allColor.ContainsKey(ballColor))
            {
                allColor.Add(ballColor, 1);
            }
            else
            {
                allColor[ballColor]++;
            }

            return ball;
        }

        /// <summary>
        /// A condition of 0 disables stronger balls. Otherwise a roll happens only once the counter
        /// exceeds the condition, and the counter resets whether or not the roll succeeds. Because
        /// the counter is raised after this check, a condition of 10 first rolls on the 12th
        /// non-pill spawn.
        /// </summary>
        bool IsBeginEndLessStronger()
        {
            if(LevelDate.EndLessStrongerCondition == 0)
            {
                return false;
            }
            if (endLessStrongerCount > LevelDate.EndLessStrongerCondition)
            {
                endLessStrongerCount = 0;
                float random = UnityEngine.Random.Range(0f, 1f);
                if (random <= LevelDate.EndLessStrongerRatio)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same rule as the stronger check with its own counter, condition and ratio. It
        /// runs only when the stronger check returned false.
        /// </summary>
        bool IsBeginEndLessVariation()
        {
            if(LevelDate.EndLessVariationCondition == 0)
            {
                return false;
            }
            if (endLessVariationCount > LevelDate.EndLessVariationCondition)
            {
                endLessVariationCount = 0;
                float random = UnityEngine.Random.Range(0f, 1f);
                if (random <= LevelDate.EndLessVariationRatio)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An UpgradeCount of -1 disables upgrades. Otherwise EndlessUpgrade is sent every
        /// UpgradeCount non-pill spawns; with 20, it fires on the 20th, 40th and so on.
        /// </summary>
        void JudgeIsArriveUpgrade()
        {
            if (LevelDate.UpgradeCount == -1)
                return;
            if(endLessUpgradeCount>= LevelDate.UpgradeCount)
            {
                endLessUpgradeCount = 0;
                GameEntry.SimpleEvent.SendMsg("EndlessUpgrade");
            }
        }
    }
}
