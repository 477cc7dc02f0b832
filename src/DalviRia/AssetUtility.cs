/*
 * Builds asset path strings for the resource loader. Each method fills a fixed path template
 * through GameFramework's Utility.Text.Format, and the static arrays hold ready-made full paths.
 * Most paths sit under Assets/GameMain/Res, and the asset kind fixes the extension. A few methods
 * also read live game state: the dictionary path depends on the current localization language, the
 * battery texture on the user's level, and the NPC tag texture on the level's current process. No
 * method checks that the named asset exists.
 */
using GameFramework;

namespace DalviRia
{
    public static class AssetUtility
    {
        /// <summary>
        /// 获取地图配置表的文件路径。
        /// </summary>
        public static string GetMapConfigAsset(int id)
        {
            // This path uses the Assets/Res/Configs/Level root, which is outside the GameMain
            // folder the other paths use. For example, id 3 gives
            // Assets/Res/Configs/Level/Level_3.txt.
            return Utility.Text.Format("Assets/Res/Configs/Level/Level_{0}.txt", id);
        }
        
        /// <summary>
        /// 获取配置文件的路径。
        /// </summary>
        public static string GetConfigAsset(string assetName, LoadType loadType)
        {
            // LoadType.Text picks the .txt extension and any other LoadType picks .bytes. For
            // example, GetConfigAsset("Item", LoadType.Text) gives
            // Assets/GameMain/Res/Configs/Item.txt.
            return Utility.Text.Format("Assets/GameMain/Res/Configs/{0}.{1}", assetName, loadType == LoadType.Text ? "txt" : "bytes");
        }
        
        /// <summary>
        /// 获得关卡地图资源
        /// </summary>
        public static string GetLevelMapAsset(int level)
        {
            // Level maps share the Entity/Level folder with endless maps and differ only by the
            // Level_ or Endless_ prefix.
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Level/Level_{0}.prefab", level);
        }
        
        /// <summary>
        /// 获得无限地图资源
        /// </summary>
        public static string GetEndlessMapAsset(int id)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Level/Endless_{0}.prefab", id);
        }

        /// <summary>
        /// 获取数据表资源的文件路径。
        /// </summary>
        public static string GetDataTableAsset(string assetName, LoadType loadType)
        {
            // Follows the same Text/bytes rule as GetConfigAsset, but points into the DataTables
            // folder.
            return Utility.Text.Format("Assets/GameMain/Res/DataTables/{0}.{1}", assetName, loadType == LoadType.Text ? "txt" : "bytes");
        }

        /// <summary>
        /// 获取字典资源的文件路径。
        /// </summary>
        public static string GetDictionaryAsset(string assetName, LoadType loadType)
        {
            // The language folder is the enum name of the current language, so the result changes
            // if the language changes between calls. Text maps to .xml here, not .txt. For
            // example, English with "Default" gives
            // Assets/GameMain/Res/Localization/English/Dictionaries/Default.xml.
            return Utility.Text.Format("Assets/GameMain/Res/Localization/{0}/Dictionaries/{1}.{2}", GameEntry.Localization.Language.ToString(), assetName, loadType == LoadType.Text ? "xml" : "bytes");
        }

        /// <summary>
        /// 获取字体资源的文件路径。
        /// </summary>
        public static string GetFontAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Fonts/{0}.ttf", assetName);
        }

        /// <summary>
        /// 获取场景资源的文件路径。
        /// </summary>
        public static string GetSceneAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Scenes/{0}.unity", assetName);
        }

        /// <summary>
        /// 获取音乐资源的文件路径。
        /// </summary>
        public static string GetMusicAsset(string assetName)
        {
            // The template has no subfolder, so assetName must carry its own folder. For example,
            // "Music/bgm" gives Assets/GameMain/Res/Music/bgm.mp3.
            return Utility.Text.Format("Assets/GameMain/Res/{0}.mp3", assetName);
        }

        /// <summary>
        /// 获取声音资源的文件路径。
        /// </summary>
        public static string GetSoundAsset(string assetName)
        {
            // Builds exactly the same string as GetMusicAsset for the same name.
            return Utility.Text.Format("Assets/GameMain/Res/{0}.mp3", assetName);
        }

        /// <summary>
        /// 获取实体资源的文件路径。
        /// </summary>
        public static string GetEntityAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Entity/{0}.prefab", assetName);
        }

        /// <summary>
        /// 获得电池资源
        /// </summary>
        public static string GetBatteryAsset()
        {
            // The template has no placeholder, so Format returns it unchanged.
            return Utility.Text.Format("Assets/GameMain/Res/Entity/battery.prefab");
        }

        /// <summary>
        /// 获得JS资源
        /// </summary>
        public static string GetJsAsset(BallType ballType, BallColor ballColor)
        {
            string strBallType = "";
            // Only virusBoss maps to the boss prefab and every other BallType uses normal. The
            // colour part is the enum member's name, so a virusBoss with a colour named C gives
            // Js/boss_C.prefab.
            if (ballType == BallType.virusBoss)
                strBallType = "boss";
            else
                strBallType = "normal";
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Js/{0}_{1}.prefab", strBallType, ballColor.ToString());
        }

        /// <summary>
        /// 获得boss资源
        /// </summary>
        public static string GetBossAsset()
        {
            // Like GetBatteryAsset, this path takes no arguments and is returned unchanged.
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Js/boss.prefab");
        }
        /// <summary>
        /// 获得药丸资源
        /// </summary>
        public static string GetPillAsset(string assestName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Ball/{0}.prefab", assestName);
        }

        /// <summary>
        /// 获得特效的资源
        /// </summary>
        /// <param name="assestName">特效的名字</param>
        public static string GetEffectAssest(string assestName)
        {
            // GetEffectAssest("virus_death1") gives the same string as FrequentEffect[0], so names
            // and array entries can be used interchangeably.
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Effect/{0}.prefab", assestName);
        }

        /// <summary>
        /// 获取UI窗体资源的文件路径。
        /// </summary>
        public static string GetUIFormAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/UI/{0}.prefab", assetName);
        }

        /// <summary>
        /// 获取UI声音资源的文件路径。
        /// </summary>
        public static string GetUISoundAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/UI/UISounds/{0}.wav", assetName);
        }
        
        //获得材质的资源
        public static string GetMaterialAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Material/{0}.mat", assetName);
        }
        
        //获得主界面地图的资源
        public static string GetMapTextureAsset(int levelId)
        {
            // The texture file is named only by the numeric level id, so level 2 gives
            // LevelMap/2.png.
            return Utility.Text.Format("Assets/GameMain/Res/Texture/LevelMap/{0}.png",levelId);
        }
        
        public static string GetAtlasAsset(string assestName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Atlas/{0}.spriteatlas" , assestName);
        }
        
        public static string GetCubeAsset(BallType ballType)
        {
            // The file name is the BallType member name, in the Box folder that fever prefabs also
            // use.
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Box/{0}.prefab", ballType.ToString());
        }
        
        public static string GetFeverAsset(int index)
        {
            // Index 1 gives Box/1.prefab, which is FeverArray[0]; indices 1 to 5 match the
            // FeverArray entries in order.
            return Utility.Text.Format("Assets/GameMain/Res/Entity/Box/{0}.prefab", index.ToString());
        }
        
        public static string GetTexture(string assestName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Texture/{0}.png" , assestName);
        }
        
        public static string GetPropsTexture(int index)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Texture/UI/Props/{0}.png", index);
        }

        public static string GetLevelChoseTexture(string textureName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Texture/Level/LevelChose/{0}.png", textureName);
        }

        public static string GetLoadFormVirusTexture(int index)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Texture/UI/GameUI/LoadForm/{0}.png", index);
        }

        public static string GetBatteryTexture(int flag)
        {
            string strName = "";
            // Flag 0 selects the nurse0 prefix and every other value selects battery0.
            if (flag == 0)
                strName = "nurse0";
            else
                strName = "battery0";

            var level = GameEntry.UserInfo.Level;
            // Levels above 6 are capped, so textures only need to exist for levels up to 6. No
            // lower bound is applied.
            if (level > 6)
                level = 6;
            // The prefix and the level are joined directly. Flag 0 at level 3 gives nurse03.png,
            // and flag 1 at level 9 gives battery06.png.
            return Utility.Text.Format("Assets/GameMain/Res/Texture/Battery/{0}{1}.png", strName, level);
        }

        public static string GetLineMaterialName(string materialName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Material/Ballistic/{0}.mat",materialName);
        }
        
        public static string GetNpcTagTextureName()
        {
            // The NPC tag texture follows the level's current process value, so process 2 gives
            // boss_2.png.
            return Utility.Text.Format("Assets/GameMain/Res/Texture/Npc/boss_{0}.png" , GameEntry.Level.CurProcess);
        }

        public static string GetDialogueTextureName(string imgName)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Texture/UI/Dialogue/{0}.png", imgName);
        }

        public static string GetUserHeadImgName(string name)
        {
            // The name is appended to a fixed "head" prefix, so "2" gives head2.png.
            return Utility.Text.Format("Assets/GameMain/Res/Texture/UI/GameUI/HeadForm/HeadImg/head{0}.png", name);
        }

        public static string GetPropImgTextureName(string name)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Texture/UI/Icon/{0}.png", name);
        }

        public static string GetTitleImgTextureName(string name)
        {
            return Utility.Text.Format("Assets/GameMain/Res/Texture/UI/GameUI/HeadForm/TitleImg/{0}.png", name);
        }
        
        /// <summary>
        /// These are complete paths rather than templates. The fields are public and not readonly,
        /// so any caller can replace an array or its entries.
        /// </summary>
        public static string[] FrequentEffect = new string[]
        {
            "Assets/GameMain/Res/Entity/Effect/virus_death1.prefab",
            "Assets/GameMain/Res/Entity/Effect/virus_death2.prefab",
            "Assets/GameMain/Res/Entity/Effect/virus_death3.prefab",
            "Assets/GameMain/Res/Entity/Effect/treasureChest.prefab",
            "Assets/GameMain/Res/Entity/coin.prefab",
        };

        /// <summary>
        /// Entries use the Entity/Effect folder and the same format as GetEffectAssest, so each one
        /// equals GetEffectAssest called with its file name.
        /// </summary>
        public static string[] EffectArray = new string[]
        {
            "Assets/GameMain/Res/Entity/Effect/coin_death.prefab",
            "Assets/GameMain/Res/Entity/Effect/E_jieshutuowei.prefab",
            "Assets/GameMain/Res/Entity/Effect/loading.prefab",
            "Assets/GameMain/Res/Entity/Effect/pill_fire.prefab",
            "Assets/GameMain/Res/Entity/Effect/pill_whirlpool.prefab",
            "Assets/GameMain/Res/Entity/Effect/smoke_blue.prefab",
            "Assets/GameMain/Res/Entity/Effect/smoke_red.prefab",
            "Assets/GameMain/Res/Entity/Effect/smoke_green.prefab",
            "Assets/GameMain/Res/Entity/Effect/smoke_white.prefab",
            "Assets/GameMain/Res/Entity/Effect/smoke_purple.prefab",
            "Assets/GameMain/Res/Entity/Effect/smoke_yellow.prefab",
            "Assets/GameMain/Res/Entity/Effect/virus_change.prefab"
        };
        

        public static string[] TailEffectArray = new string[]
        {
            "Assets/GameMain/Res/Entity/Effect/tailEffect_coin.prefab",
            "Assets/GameMain/Res/Entity/Effect/tailEffect_reduce.prefab",
            "Assets/GameMain/Res/Entity/Effect/tailEffect_start.prefab",
            "Assets/GameMain/Res/Entity/Effect/tailEffect_victory.prefab",
        };

        /// <summary>
        /// Entries share GetCubeAsset's format, so one matches GetCubeAsset's output only when a
        /// BallType member name equals its file name.
        /// </summary>
        public static string[] CubeArray = new string[]
        {
            "Assets/GameMain/Res/Entity/Box/virusBack.prefab",
            "Assets/GameMain/Res/Entity/Box/virusReduce.prefab",
            "Assets/GameMain/Res/Entity/Box/virusStop.prefab"
        };
        
      
        
        
        public static string[] FeverArray = new string[]
        {
            "Assets/GameMain/Res/Entity/Box/1.prefab",
            "Assets/GameMain/Res/Entity/Box/2.prefab",
            "Assets/GameMain/Res/Entity/Box/3.prefab",
            "Assets/GameMain/Res/Entity/Box/4.prefab",
            "Assets/GameMain/Res/Entity/Box/5.prefab"
        };
    }
}
