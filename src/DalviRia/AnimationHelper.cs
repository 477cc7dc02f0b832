/*
 * Static helpers that push animation state changes to balls held by the ball manager on the global
 * bulletin board. A change can go to every produced ball, to one road's balls, to a given list, or
 * along a chain that starts at one ball and follows Next. NonFirstBallChangeAni walks a road's
 * snake segments and hands each one to AllNextChangeAni, so every chain change ends in that walk.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalviRia
{
    public static class AnimationHelper
    {
        public static void AllBallsResertAni()
        {
            for (int i = 0; i < GameBulletinBord.BallManager.BallProductCtrl.AllBalls.Count; i++)
            {
                GameBulletinBord.BallManager.BallProductCtrl.AllBalls[i].ResetAnimationState();
            }
        }

        public static void NonFirstBallChangeAni(int roadIndex, JsAnimaState animaState)
        {

            // Counts down from the last segment, so segment 0 comes last. With three segments,
            // indices 2 and 1 always change, while 0 changes only when it is in a broken-chain
            // state and production has not finished.
            for (int i = GameBulletinBord.BallManager.BallMoveCtrl[roadIndex].SnakeSegment.Count; i-- > 0;)
            {
                if (i == 0 && (!GameBulletinBord.BallManager.BallMoveCtrl[roadIndex].SnakeSegment[0].IsBreakChain()
                               || LevelDate.IsProductFinish()))
                {
                    return;
                }

                AllNextChangeAni(GameBulletinBord.BallManager.BallMoveCtrl[roadIndex].SnakeSegment[i], animaState);

            }
        }

        public static void AllBallsChangeAni(int roadIndex, JsAnimaState animaState, AnimaStatus status = AnimaStatus.Normal)
        {
            
            for (int i = 0; i < GameBulletinBord.BallManager.BallProductCtrl.AllBalls.Count; i++)
            {
                // A road index of -1 means every ball whatever its road; any other value changes
                // only the balls whose data carries that road index.
                if (roadIndex == -1)
                {
                    GameBulletinBord.BallManager.BallProductCtrl.AllBalls[i].ChangeAnimationState(animaState,status);
                }
                else if (GameBulletinBord.BallManager.BallProductCtrl.AllBalls[i].BallDate.RoadIndex == roadIndex)
                {
                    GameBulletinBord.BallManager.BallProductCtrl.AllBalls[i].ChangeAnimationState(animaState,status);
                }
            }
        }

        public static void BallsChangeAni(List<Ball> balls, JsAnimaState animaState, AnimaStatus status = AnimaStatus.Normal)
        {
            for (int i = 0, l = balls.Count; i < l; i++)
            {
                balls[i].ChangeAnimationState(animaState,status);
            }
        }

        public static void AllNextChangeAni(Ball ball, JsAnimaState animaState, AnimaStatus status = AnimaStatus.Normal)
        {
            // Follows Next links until null, so the starting ball and every ball after it change;
            // a null start changes nothing.
            while (ball != null)
            {
                ball.ChangeAnimationState(animaState, status);
                ball = ball.Next;
            }
        }
    }
}
