/*
 * Lists the names of the game's UI forms as strings; callers pass them to OpenUIForm directly or
 * through AssetUtility.GetUIFormAsset.
 */
namespace DalviRia
{
	/// <summary>
	/// 界面名称。
	/// </summary>
  public class UIType
  {
    /// <summary>
    /// Every member is static, so instances of this class carry no data.
    /// </summary>
    public UIType()
    {
    }

    /// <summary>
    /// The fields are static but neither readonly nor const, so assigning one at runtime changes
    /// every later lookup that reads it. Lookups use the value, not the field name: MainForm maps
    /// to MainUIForm.
    /// </summary>
    public static string MainForm = "MainUIForm";
    public static string GameMainHall = "GameMainHall";
    public static string FireForm = "FireForm";
    /// <summary>
    /// NormalTipForm, ChoseTipForm and PassLevelForm are the names UIExtension uses to open its
    /// tip, choice and pass-level dialogs.
    /// </summary>
    public static string NormalTipForm = "NormalTipForm";
    public static string ChoseTipForm = "ChoseTipForm";
    public static string ProgressChoseForm = "ProgressChoseForm";
    public static string BuffStoreForm = "BuffStoreForm";
    public static string RevivalForm = "RevivalForm";
    public static string PauseForm = "PauseForm";
    public static string GameOverForm = "GameOverForm";
    public static string PassLevelForm = "PassLevelForm";
    public static string CountDownForm = "CountDownForm";
    public static string RankForm = "RankForm";
    // 游戏进入界面，必须今早加载完全部资源的界面
    public static string LoadForm = "LoadForm";
    public static string TouchForm = "TouchForm";
    public static string TestForm = "TestForm";
    public static string FloatWordForm = "FloatWordForm";
    public static string PropBuyForm = "PropBuyForm";
    public static string TurntableForm = "TurntableForm";
    public static string PropForm = "PropForm";
    public static string SignInForm = "SignInForm";
    public static string LevelChoseForm = "LevelChoseForm";
        /// <summary>
        /// The field name and value differ here: Shop names the ShopForm asset.
        /// </summary>
        public static string Shop = "ShopForm";
        public static string NovicePackForm = "NovicePackForm";
        public static string EndlessForm = "EndlessForm";
        public static string MusicSettingForm = "MusicSettingForm";
        public static string HPForm = "HPForm";
        public static string NPCForm = "NPCForm";
        public static string DialogueForm = "DialogueForm";
    public static string MapUIForm = "MapUIForm";
    public static string LaunchUIForm = "LaunchUIForm";
    public static string PowerUIForm = "PowerUIForm";
    public static string TaskForm = "TaskForm";
    public static string TalentForm = "TalentForm";
        public static string IllustrateForm = "IllustrateForm";
        public static string UserInfoForm = "UserInfoForm";
        public static string ChangeNameForm = "ChangeNameForm";
        public static string GetRewardForm = "GetRewardForm";
        public static string GuideForm = "GuideForm";
        public static string TestMainForm = "TestMainForm";
        public static string AllGuideForm = "AllGuideForm";
    }
}
