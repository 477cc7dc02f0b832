/*
 * Adds a LoadDictionary overload to LocalizationComponent that needs only a dictionary name and a
 * load type. It rejects an empty name with a warning. Otherwise it resolves the asset path through
 * AssetUtility for that load type and hands it to the framework's own LoadDictionary, along with a
 * fixed 100 and the user data.
 */
using GameFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public static class LocalizationExtension
    {
        /// <summary>
        /// 加载字典。
        /// </summary>
        /// <param name="localizationComponent">游戏框架组件。</param>
        /// <param name="dictionaryName">字典名称。</param>
        /// <param name="loadType">加载方式</param>
        /// <param name="userData">用户自定义数据。</param>
        public static void LoadDictionary(this LocalizationComponent localizationComponent, string dictionaryName, LoadType loadType, object userData = null)
        {

            if (string.IsNullOrEmpty(dictionaryName))
            {
                Log.Warning("Dictionary name is invalid.");
                return;
            }
            localizationComponent.LoadDictionary(dictionaryName, AssetUtility.GetDictionaryAsset(dictionaryName, loadType), loadType, 100, userData);
        }
    }
}
