/*
 * Holds per-run buff values behind one gate. Every getter calls GameDate.IsNormalGame() when it is
 * read and returns 0 outside normal games, while setters always store the value. A value set
 * earlier therefore stays hidden in other modes and shows again once a normal game is running. For
 * example, TwoColorRatio set to 0.2 reads 0.2 in a normal game and 0 otherwise.
 */
namespace DalviRia
{
    public class BuffData
    {
        private float twoColorRatio;
        private float threeColorRatio;
        private float fourColorRatio;
        private float fiveColorRatio;
        private float reduceColorRatio;
        private float addStopBallTime;
        private float addBackBallDistance;
        private float addSlowBallTime;
        public float addExplosiveBallUseNum;
        private float addSameColorUseNum;
        /// <summary>
        /// Only doubleScore starts at 1; all the other fields start at 0. Outside normal games
        /// DoubleScore still reads 0, not 1.
        /// </summary>
        private float doubleScore = 1f;

        public float TwoColorRatio
        {
            // The mode check runs on every read, not when the value is set, so switching modes
            // changes what every getter returns without touching the stored fields.
            get { return GameDate.IsNormalGame() ? twoColorRatio : 0f; }
            set { twoColorRatio = value; }
        }

        public float ThreeColorRatio
        {
            get { return GameDate.IsNormalGame() ? threeColorRatio : 0f; }
            set { threeColorRatio = value; }
        }

        public float FourColorRatio
        {
            get { return GameDate.IsNormalGame() ? fourColorRatio : 0f; }
            set { fourColorRatio = value; }
        }

        public float FiveColorRatio
        {
            get { return GameDate.IsNormalGame() ? fiveColorRatio : 0f; }
            set { fiveColorRatio = value; }
        }

        public float ReduceColorRatio
        {
            get { return GameDate.IsNormalGame() ? reduceColorRatio : 0f; }
            set { reduceColorRatio = value; }
        }

        public float DoubleScore
        {
            get { return GameDate.IsNormalGame() ? doubleScore : 0f; }
            set { doubleScore = value; }
        }

        public float AddStopBallTime
        {
            get { return GameDate.IsNormalGame() ? addStopBallTime : 0f; }
            set { addStopBallTime = value; }
        }

        public float AddBackBallDistance
        {
            get { return GameDate.IsNormalGame() ? addBackBallDistance : 0f; }
            set { addBackBallDistance = value; }
        }

        public float AddSlowBallTime
        {
            get { return GameDate.IsNormalGame() ? addSlowBallTime : 0f; }
            set { addSlowBallTime = value; }
        }

        public float AddExplosiveBallUseNum
        {
            get { return GameDate.IsNormalGame() ? addExplosiveBallUseNum : 0f; }
            set { addExplosiveBallUseNum = value; }
        }

        public float AddSameColorUseNum
        {
            get { return GameDate.IsNormalGame() ? addSameColorUseNum : 0f; }
            set { addSameColorUseNum = value; }
        }
    }
}
