/*
 * Collects the game's event names as string constants, so code that raises or handles an event can
 * share one spelling. Every value equals its member name except HalfAccumulate. Being const, each
 * value is copied into calling code at compile time, so changing a value needs every user rebuilt.
 */
namespace DalviRia
{
    public static class EventCenterCode
    {
        public const string Combo = "Combo";
        public const string ComboEnd = "ComboEnd";
        public const string ScoreChange = "ScoreChange";
        public const string PowerChange = "PowerChange";
        public const string DiamondChange = "DiamondChange";
        public const string Victory = "Victory";
        public const string Fail = "Fail";
        public const string NextLevel = "NextLevel";
        public const string Resurgence = "Resurgence";
        public const string Restart = "Restart";
        public const string Stop = "Stop";
        public const string Continue = "Continue";
        public const string RemoveBreakEffect = "RemoveBreakEffect";
        public const string StartGame = "StartGame";
        public const string Fever = "Fever";
        public const string BuyProp = "BuyProp";
        public const string CoinChange = "CoinChange";
        public const string FailRemain = "FailRemain";
        public const string CoinPos = "CoinPos";
        public const string Accumulate = "Accumulate";
        /// <summary>
        /// The member name and the value differ here. The string used is "ShowDoubleColor", so
        /// anything matching on the literal must use that, not "HalfAccumulate".
        /// </summary>
        public const string HalfAccumulate = "ShowDoubleColor";
        public const string AfterVictory = "AfterVictory";
        public const string InitMapConfigSuccess = "InitMapConfigSuccess";
        public const string LoadSoundSuccessful = "LoadSoundSuccessful";
        public const string ChangeEnergy = "ChangeEnergy";
        public const string Eliminate = "Eliminate";
        public const string IllsurateTip = "IllsurateTip";
        public const string EliminateVirusSum = "EliminateVirusSum";
        public const string ChangeName = "ChangeName";
        public const string ChangeHeadImg = "ChangeHeadImg";
        public const string EndlessUpgrade = "EndlessUpgrade";
        public const string AllBallReturnBorn = "AllBallReturnBorn";
        public const string BtnCanUse = "BtnCanUse";
        public const string CurrentDifficult = "CurrentDifficult";
    }
}
