/*
 * Steps one normal-level road's chain each frame. EnterLevelHandle slows the intro with
 * ReduceEnterSpeed and then runs the running-time step. RuningTimeHandle returns true to tell
 * NormalBallManager to stop handling the remaining roads this frame.
 */
namespace DalviRia {
    public class NormalBallMoveCtrl : BallMoveCtrl {

        public NormalBallMoveCtrl(int roadIndex) : base(roadIndex)
        {
        }
        public override void EnterLevelHandle()
        {
            ReduceEnterSpeed();
            RuningTimeHandle();
        }

        /// <summary>
        /// Inserting and fire-ball crossing return before any movement. The failure point is
        /// checked only while moving forward, and reaching it sends "Fail" and returns true. The
        /// last-segment attack runs only while moving back.
        /// </summary>
        public override bool RuningTimeHandle()
        {
            if (JudgeInserting())
                return true;
            CheckEliminate(false);
            CheckFallBackBall();
            if (CheckFireBallCross())
                return true;
            if (MoveState == GameEntryExtension.MoveState.forward)
            {
                if (isHit)
                    HitBack();
                else
                    CheckFirstSegmentAttack();
                if (CheckGameFailurePoint())
                {
                    GameEntry.SimpleEvent.SendMsg("Fail");
                    return true;
                }
            }
            if (MoveState == GameEntryExtension.MoveState.back)
                CheckLastSegmentAttack();
            CheckSnakeConnect();
            UpdateBallMove();
            JudgePlayVirusSpeakSound();
            return false;
        }
    }
}
