// The project's own sound ids: each the id of a row of the Sound table (DRSound).
namespace DalviRia
{
    /// <summary>
    /// Each id is a compile-time const, so code that reads it holds the number itself: renumbering
    /// an entry means rebuilding that code and keeping the id of the matching table row in step.
    /// </summary>
    public static class SoundId
    {
        /// <summary>
        /// The ids run 1 to 4, 20 to 56 and 61; no two constants share a value.
        /// </summary>
        public const int BtnClick = 1;
        public const int MainForm = 2;
        public const int GameMusic = 3;
        public const int DangerMusic = 4;
        //10-12 病毒说话
        public const int Alarm = 20;
        /// <summary>
        /// From Alarm (20) to VirusDeath3 (56) each id is one above the one before, so an entry put
        /// between two of them would push all the later values along.
        /// </summary>
        public const int BackEffect = 21;
        public const int BossGreen = 22;
        public const int BossRed = 23;
        public const int BossYellow = 24;
        public const int Countdown = 25;
        public const int CoverBroken = 26;
        public const int Dye = 27;
        public const int EffectBorn = 28;
        public const int Failure = 29;
        public const int FailureUI = 30;
        public const int GetAllFever = 31;
        public const int GetFever = 32;
        public const int GetGold = 33;
        public const int GetProp = 34;
        public const int GoldEffect = 35;
        public const int NurseServe2 = 36;
        public const int PillsEnter = 37;
        public const int ProduceFever = 38;
        public const int RevivalUI = 39;
        public const int SignIn = 40;
        public const int Single = 41;
        public const int SlowDownEfect = 42;
        public const int StartAccumulate = 43;
        public const int StopBallEffect = 44;
        public const int SwitchPill = 45;
        public const int SyntheticBoom = 46;
        public const int SyntheticCapsule = 47;
        public const int SyntheticStrenghPill = 48;
        public const int UseProp = 49;
        public const int Vector = 50;
        public const int VectoryUI = 51;
        public const int VirusBoom = 52;
        public const int VirusBorn = 53;
        /// <summary>
        /// VirusDeath1 + n, for n from 0 to 2, gives one of the three consecutive death ids.
        /// </summary>
        public const int VirusDeath1 = 54;
        public const int VirusDeath2 = 55;
        public const int VirusDeath3 = 56;
        //61-65 连击1-5
        public const int Combo1 = 61;
    }
}
