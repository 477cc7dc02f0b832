/*
 * Holds the game's enums for balls, props, buffs, tasks, animations, UI screens and game flow.
 * Members without explicit values are numbered from 0 in declaration order. Inserting or
 * reordering them therefore changes any stored or compared integer, while enums with explicit
 * values keep their numbers fixed.
 */
namespace DalviRia
{
    public enum AnimaStatus
    {
        Normal,
        Change,
    }

    /// <summary>
    /// none is 0, which is the default for an unset BallColor field.
    /// </summary>
    public enum BallColor
    {
        none,
        blue,
        red,
        yellow,
        purple,
        white,
        green,
    }

    /// <summary>
    /// normal is 0, the virus kinds take 1 to 6 (virusBoss is 6), and the pill kinds take 7 to 12.
    /// </summary>
    public enum BallType
    {
        normal,
        virusStop,
        virusBack,
        virusReduce,
        virusStonger,
        virusVariation,
        virusBoss,
        pillStrong,
        pillDoubleColor,
        pillSame,
        pillSpecial,
        pillDye,
        pillSingle,
    }

    public enum BatteryAnimation
    {
        Stand,
        Fire,
        Fire2,
        Fail,
        Win,
        Cut,
        Fail2,
        Win2,
    }

    public enum BreakBallType
    {
        All,
        Stop,
        Back,
        Reduce,
    }

    public enum BuffType
    {
        TowColorRatio,
        ThreeColorRatio,
        FourColorRatio,
        FiveColorRatio,
        ReduceColorRatio,
        DoubleScore,
        AddStopBallTime,
        AddBackBallDistance,
        AddSlowBallTime,
        AddExplosiveBallUseNum,
        AddSameColorUseNum,
    }

    public enum DialogueHeadImgType
    {
        Nurse,
        Boss,
        NPC,
    }

    /// <summary>
    /// Values start at 1, so default(Difficult) is 0 and names no member.
    /// </summary>
    public enum Difficult
    {
        Leisure = 1,
        Simple = 2,
        Medium = 3,
        Difficult = 4,
        VeryDifficult = 5,
    }

    /// <summary>
    /// Each name joins two BallColor member names with an underscore.
    /// </summary>
    public enum DoubleColorGroup
    {
        blue_green,
        blue_purple,
        blue_red,
        green_purple,
        green_yellow,
        purple_red,
        purple_white,
        red_green,
        red_white,
        red_yellow,
        white_blue,
        white_green,
        white_yellow,
        yellow_blue,
        yellow_purple,
    }

    public enum FloatWordType
    {
        Score,
        Good,
        Great,
        Perfect,
    }

    /// <summary>
    /// States are numbered 0 to 6 in the listed order, so beginEnvirment is the default value.
    /// </summary>
    public enum GameState
    {
        beginEnvirment,
        enterLevel,
        runningTime,
        fail,
        stop,
        enterReward,
        victory,
    }

    public enum GuideType
    {
        Combo,
        Energy,
        Virus,
        Treasure,
    }

    public enum IllustrateType
    {
        Virus = 101,
        NPC = 201,
        Prop = 301,
    }

    public enum JsAnimaState
    {
        Null,
        Walk,
        Sleep,
        Back,
        Run,
        Disco,
        Death,
        Trapped,
        TrappedOver,
        Skill,
    }

    public enum MoveDir
    {
        Top,
        Down,
        Left,
        Right,
    }

    public enum MoveType
    {
        Default,
        Up,
        Down,
        Right,
        Left,
    }

    public enum NPCAnimation
    {
        Stand,
        Fail,
        Win,
        Fail2,
        Win2,
    }

    public enum NovicePackType
    {
        Coin,
        SpecificMedicine,
        TurntableCard,
        GunCard,
        SameColorElimination,
    }

    /// <summary>
    /// Backed by byte so a value fits in one byte. Undefined is 0 and is the default.
    /// </summary>
    public enum PacketType : byte
    {
        Undefined = 0,
        ClientToServer = 1,
        ServerToClient = 2,
    }

    /// <summary>
    /// Money through Power use 101 to 104, and Dye through Revival use 1001 to 1005. Values are
    /// explicit, so they stay stable if members are added.
    /// </summary>
    public enum PropType
    {
        Money = 101,
        Diamond = 102,
        Coin = 103,
        Power = 104,
        Dye = 1001,
        SameColorElimination = 1002,
        FullScreenSkill = 1003,
        Single = 1004,
        Revival = 1005,
    }

    public enum QualityLevelType
    {
        Fastest,
        Fast,
        Simple,
        Good,
        Beautiful,
        Fantastic,
    }

    public enum SignDayImgType
    {
        Normal,
        Current,
        Signed,
    }

    public enum SoundType
    {
        Music,
        Sound,
    }

    /// <summary>
    /// None is 0, and each Opposite member sits three places after its colour; for example, Blue is
    /// 1 and OppositeBlue is 4.
    /// </summary>
    public enum TailEffectDir
    {
        None,
        Blue,
        Red,
        Green,
        OppositeBlue,
        OppositeRed,
        OppositeGreen,
    }

    /// <summary>
    /// Values 101 to 109 are explicit, so default(TalentType) is 0 and names no member.
    /// </summary>
    public enum TalentType
    {
        SlowDown = 101,
        Stop = 102,
        Back = 103,
        Quick = 104,
        Stronger = 105,
        Charged = 106,
        Accumulate = 107,
        GoodLuck = 108,
        Awe = 109,
    }

    /// <summary>
    /// Values run from 101 to 122 with no gaps, in declaration order.
    /// </summary>
    public enum TaskType
    {
        OneClassicGame = 101,
        TwoClassicGame = 102,
        ThreeClassicGame = 103,
        ReCharge = 104,
        FiftyDiamond = 105,
        TenDiamond = 106,
        SignIn = 107,
        TurnTable = 108,
        Login = 109,
        Video = 110,
        Endless = 111,
        FiveHunderdCoin = 112,
        ThousandCoin = 113,
        TwoDoublePill = 114,
        TwoStrongPill = 115,
        TwoAccumulate = 116,
        TwoCharge = 117,
        KillBoss = 118,
        KillThreeStongr = 119,
        KillTwoVariation = 120,
        SinglePill = 121,
        SingleArrowKill = 122,
    }

    public enum TitleType
    {
        RuralNurse,
        TownNurse,
        CityNurse,
        IntercontinentalNurse,
        EarthNurse,
        UniverseNurse,
    }

    public enum TreasureAniType
    {
        Jump,
        Open,
        KeepOpen,
        Close,
    }

    /// <summary>
    /// Explicit ids are neither in declaration order nor contiguous (SVTestForm, 904, sits before
    /// HpForm, 900), so look members up by name, not by position.
    /// </summary>
    public enum UIFormId
    {
        Undefined = 0,
        DialogForm = 1,
        StartForm = 500,
        RoleChoiceForm = 501,
        RoleInfoForm = 600,
        EasyTouchControlsForm = 601,
        ItemknapsackForm = 602,
        ItemIntroductionForm = 603,
        MainGameForm = 604,
        LoadGameForm = 700,
        ChoseLevelForm = 800,
        SVTestForm = 904,
        HpForm = 900,
        WindBloodForm = 901,
        NormalTipForm = 902,
        ChoseTipForm = 903,
        WareHouseForm = 905,
        ItemInfoForm = 906,
    }

    /// <summary>
    /// Numbered 0 to 4 implicitly, so Power is the default.
    /// </summary>
    public enum VideoType
    {
        Power,
        SignIn,
        TurnTable,
        Revice,
        Shop,
    }
}
