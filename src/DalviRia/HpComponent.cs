/*
 * Gives each follower GameObject at most one pooled health bar and keeps it 2 units above the
 * follower every frame. ProductHp takes a free bar from the pool, or loads the asset
 * asynchronously and binds the new bar in the load callback. ReduceHp drives the bar's shader fill
 * from a left/total ratio and sends the bar back to the pool once the ratio reaches zero. Start
 * must run before any other call, because it creates the pool, the callbacks and the map.
 */
using GameFramework;
using GameFramework.ObjectPool;
using GameFramework.Resource;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class HpComponent : GameFrameworkComponent
    {
        private IObjectPool<HpInstanceObject> HpPool;

        /// <summary>
        /// Maps each follower to its bar. InternalShowHp enforces one bar per follower.
        /// </summary>
        private Dictionary<GameObject, HpInstanceObject> FollowerDic;
        private LoadAssetCallbacks loadAssetCallbacks;

        //key存储
        private List<GameObject> keys;

        public void Start()
        {
            HpPool = GameFrameworkEntry.GetModule<IObjectPoolManager>().CreateSingleSpawnObjectPool<HpInstanceObject>();
            loadAssetCallbacks = new LoadAssetCallbacks(LoadHpObjectSuccessful);
            FollowerDic = new Dictionary<GameObject, HpInstanceObject>();
            keys = new List<GameObject>();
        }

        public void Update()
        {
            if (FollowerDic.Count == 0)
            {
                return;
            }

            keys.Clear();
            // Loops over a copy of the keys rather than enumerating the dictionary itself.
            keys = new List<GameObject>(FollowerDic.Keys);

            for (var i = 0; i < keys.Count; i++)
            {
                UpdateHp(keys[i]);
            }
        }

        /// <summary>
        /// 生产血条
        /// </summary>
        private void GetHp(GameObject follower)
        {
            string assetName = AssetUtility.GetEntityAsset("Hp/Hp");
            HpInstanceObject hpObject = HpPool.Spawn(assetName);
            // A null from Spawn means there is no free pooled bar. The follower goes along as
            // userData so the callback can bind the new bar. Until that load finishes the follower
            // has no entry, so ReduceHp on it throws.
            if (hpObject == null)
            {
                GameEntry.Resource.LoadAsset(assetName, loadAssetCallbacks, follower);
                return;
            }
            InternalShowHp(hpObject, follower);
        }

        /// <summary>
        /// 出产血条
        /// </summary>
        /// <param name="follower"></param>
        public void ProductHp(GameObject follower)
        {
            GetHp(follower);
        }

        /// <summary>
        /// 更新血条位置
        /// </summary>
        private void UpdateHp(GameObject follower)
        {
            if (FollowerDic[follower] != null)
            {
                // A follower at (1, 0, 5) gets its bar at (1, 2, 5).
                FollowerDic[follower].HP.transform.position = follower.transform.position + new Vector3(0, 2, 0);
            }
        }

        /// <summary>
        /// 降低血量
        /// </summary>
        /// <param name="follower"></param>
        /// <param name="leftValue"></param>
        /// <param name="totalValue"></param>
        public void ReduceHp(GameObject follower, float leftValue, float totalValue)
        {
            if (!FollowerDic.ContainsKey(follower))
            {
                throw new Exception("这个物体没有血条");
            }
            // Ratio of remaining health: 30 of 120 gives 0.25. Zero or negative health gives a
            // ratio of at most 0, which triggers Death.
            float nowLeft = leftValue / totalValue;
            FollowerDic[follower].HpMat.SetFloat("_CurrValue", nowLeft);
            if (nowLeft <= 0)
            {
                Death(follower);
            }
        }

        /// <summary>
        /// 回收血条
        /// </summary>
        /// <param name="follower"></param>
        public void Death(GameObject follower)
        {
            if (!FollowerDic.ContainsKey(follower))
            {
                return;
            }
            //回收血条
            HpPool.Unspawn(FollowerDic[follower]);
            FollowerDic.Remove(follower);
        }

        public void SetHpRender(GameObject follower, int renderQueue)
        {
            if (!FollowerDic.ContainsKey(follower))
            {
                return;
            };
            // Lasts only until the bar's next spawn, because OnSpawn resets the queue to 3500.
            FollowerDic[follower].HpMat.renderQueue = renderQueue;
        }

        //生成
        private void InternalShowHp(HpInstanceObject hpInstance, GameObject follower)
        {
            //重复释放血条
            if (FollowerDic.ContainsKey(follower))
            {
                HpPool.Unspawn(FollowerDic[follower]);
                FollowerDic.Remove(follower);
            }
            // Also reached from the load callback, so a bar that arrives late still replaces any
            // bar bound to the follower in the meantime.
            FollowerDic.Add(follower, hpInstance);
        }

        /// <summary>
        /// 加载资源成功回调
        /// </summary>
        private void LoadHpObjectSuccessful(string assetName, object asset, float duration, object userData)
        {
            GameObject hpGameObject = UnityEngine.Object.Instantiate(asset as GameObject);
            HpInstanceObject instanceObject = HpInstanceObject.Create(assetName, hpGameObject);
            // Registering with true marks the new object as already spawned, so the pool will not
            // give it to another caller while it is bound here.
            HpPool.Register(instanceObject, true);
            InternalShowHp(instanceObject, userData as GameObject);
        }
    }
}
