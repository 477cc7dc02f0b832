/*
 * A static board where the running game publishes its ball, NPC, fire and reward managers for
 * other code to read. Each setter replaces the stored reference outright, so readers see whichever
 * manager was set last, and null until one is set. The rest are helpers that synchronously load
 * materials and textures, building asset names from ball data.
 */
using GameFramework.DataTable;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class GameBulletinBord
    {
        public static BallManager BallManager { get; private set; }

        public static void SetBallManager(BallManager ballManager)
        {
            BallManager = ballManager;
        }

        public static NPCManager NPCManager { get; private set; }

        public static void SetNPCManager(NPCManager npcManager)
        {
            NPCManager = npcManager;
        }

        public static FireManager FireManager { get; private set; }

        public static void SetFireManager(FireManager fireManager)
        {
            FireManager = fireManager;
        }

        public static RewardManager RewardManager { get; private set; }

        public static void SetRewardManager(RewardManager rewardManager)
        {
            RewardManager = rewardManager;
        }

        //获取病毒特效
        public static Material GetVirusChange(BallDate date)
        {
            // The material name is the BallType enum name, so each ball type needs a material of
            // that name.
            return GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetMaterialAsset(date.BallType.ToString())) as Material;
        }
        
        //获取字母病毒特效
        public static Material GetLetterMaterial(int index)
        {
            // The index argument is unused here, so every call loads the same letter material.
            return GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetMaterialAsset("letter")) as Material;
        }

        public static Material GetFireBall(BallDate date)
        {
            string matName = "";
            // Drops the first four characters of the enum name and lowercases the rest; for
            // example, pillStrong becomes strong. It runs for every type, so an enum name shorter
            // than four characters would throw ArgumentOutOfRangeException.
            var pillName = date.BallType.ToString().Substring(4).ToLower();
            switch (date.BallType)
            {
                case BallType.normal:
                case BallType.pillDye:
                    // normal and pillDye share the coloured normal material, named after the
                    // ball's colour.
                    matName = string.Format("pill/normal_{0}",date.BallColor);
                    break;
                case BallType.pillDoubleColor:
                case BallType.pillSpecial:
                    // Colour-independent; for example, pillDoubleColor loads pill/doublecolor.
                    matName = "pill/" + pillName;
                    break;
                case BallType.pillStrong:
                    matName = string.Format("pill/{0}_{1}", pillName, date.BallColor);
                    break;
                case BallType.pillSame:
                    matName = "pill/same";
                    break;
                case BallType.pillSingle:
                    matName = "pill/single";
                    break;
                default:
                    break;
            }
            return GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetMaterialAsset(matName)) as Material;
        }
        
        public static Texture GetTexture(string assestName)
        {
            return (Texture) GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetTexture(assestName), typeof(Texture));
        }

        public static Texture GetDoubleColorTexture(string color0, string color1)
        {
            string colorPair = color0 + "_" + color1;
            // Tries color0_color1 first. If DoubleColorGroup has no member with that name, it uses
            // color1_color0 without checking, so callers may pass the two colours in either order.
            if (!System.Enum.IsDefined(typeof(DoubleColorGroup), colorPair)) colorPair = color1 + "_" + color0;
            return GetTexture("Pill/double_" + colorPair);
        }
    }
}
