/*
 * Extension helpers on the framework's EntityComponent for looking up entities as EntityBase,
 * showing an entity from its data, and making serial ids.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public static class EntityExtension
    {
        private static int s_SerialId;


        /// <summary>
        /// 根据ID获取实体
        /// </summary>
        /// <param name="entityComponent"></param>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public static EntityBase GetGameEntity(this EntityComponent entityComponent, int entityId)
        {
            Entity entity = entityComponent.GetEntity(entityId);
			
            if (entity == null)
            {
                return null;
            }

            // The cast throws if the entity's logic does not derive from EntityBase.
            return (EntityBase)entity.Logic;
        }

        private static void CreateEntity(this EntityComponent entityComponent, Type logicType, string assetName, string entityGroup, int priority, EntityData data)
        {
            if (data == null)
            {
                Log.Error("Data is invalid.");
                return;
            }

            // Shows the entity under the data's own Id, with the asset path built from the asset
            // name.
            entityComponent.ShowEntity(data.Id, logicType, AssetUtility.GetEntityAsset(assetName), entityGroup, priority, data);
        }

        public static int GenerateSerialId(this EntityComponent entityComponent)
        {
            // Counts down from 0 in a static field shared by every component: the first call
            // returns -1, the next -2.
            return --s_SerialId;
        }
    }
}
