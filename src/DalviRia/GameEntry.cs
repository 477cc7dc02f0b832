// The project's own entry to its components: every component through UnityGameFramework's GameEntry.
using DalviRia.Common;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Each property calls GetComponent on every read and stores nothing, so a loop that reads one
    /// many times repeats the lookup each time; because this class shares its name with the
    /// framework's GameEntry, code in this namespace reaches the framework through it.
    /// </summary>
    public static class GameEntry
    {
        public static T GetComponent<T>() where T : GameFrameworkComponent
        {
            // The framework class is named in full here; an unqualified GameEntry.GetComponent
            // would resolve to this very method and call itself without end.
            return UnityGameFramework.Runtime.GameEntry.GetComponent<T>();
        }

        /// <summary>
        /// These twelve are the framework's built-in components; other files call the project's
        /// extension methods through them, such as GameEntry.Sound.PlaySound(SoundId) from
        /// SoundExtension.
        /// </summary>
        public static BaseComponent Base => GetComponent<BaseComponent>();
        public static DataTableComponent DataTable => GetComponent<DataTableComponent>();
        public static EntityComponent Entity => GetComponent<EntityComponent>();
        public static EventComponent Event => GetComponent<EventComponent>();
        public static LocalizationComponent Localization => GetComponent<LocalizationComponent>();
        public static ProcedureComponent Procedure => GetComponent<ProcedureComponent>();
        public static ResourceComponent Resource => GetComponent<ResourceComponent>();
        public static SceneComponent Scene => GetComponent<SceneComponent>();
        public static SettingComponent Setting => GetComponent<SettingComponent>();
        public static SoundComponent Sound => GetComponent<SoundComponent>();
        public static UIComponent UI => GetComponent<UIComponent>();
        public static WebRequestComponent WebRequest => GetComponent<WebRequestComponent>();

        /// <summary>
        /// The remaining eighteen are the game's own component types, found by the same lookup;
        /// ProcedurePreload, for one, uses Talent, Task, Video, Coin and Diamond from here.
        /// </summary>
        public static CDComponent CD => GetComponent<CDComponent>();
        public static CoinComponent Coin => GetComponent<CoinComponent>();
        public static DiamondComponent Diamond => GetComponent<DiamondComponent>();
        public static EffectComponent Effect => GetComponent<EffectComponent>();
        public static GuideComponent Guide => GetComponent<GuideComponent>();
        public static HpComponent Hp => GetComponent<HpComponent>();
        public static HttpConnectorComponent HttpConnector => GetComponent<HttpConnectorComponent>();
        public static LevelComponent Level => GetComponent<LevelComponent>();
        public static MapComponent Map => GetComponent<MapComponent>();
        public static PowerComponent Power => GetComponent<PowerComponent>();
        public static PropsComponent Props => GetComponent<PropsComponent>();
        public static ScoreComponent Score => GetComponent<ScoreComponent>();
        public static SimpleEventComponent SimpleEvent => GetComponent<SimpleEventComponent>();
        public static TalentComponent Talent => GetComponent<TalentComponent>();
        public static TaskComponent Task => GetComponent<TaskComponent>();
        public static TimerComponent Timer => GetComponent<TimerComponent>();
        public static UserInfoComponent UserInfo => GetComponent<UserInfoComponent>();
        public static VideoComponent Video => GetComponent<VideoComponent>();
    }
}
