/*
 * Pooled wrapper around one health-bar GameObject and its renderer material. Each spawn shows the
 * bar, resets the fill to full and sets render queue 3500. Each unspawn hides it, and release
 * destroys both the material and the object.
 */
using GameFramework.ObjectPool;
using UnityEngine;

namespace DalviRia
{
    public class HpInstanceObject : ObjectBase
    {
        private GameObject hp;
        private Material hpMat;

        public GameObject HP
        {
            get
            {
                return hp;
            }
        }

        public Material HpMat
        {
            get
            {
                return hpMat;
            }
        }

        /// <summary>
        /// 创建对象
        /// </summary>
        /// <param name="assestName"></param>
        /// <param name="hp"></param>
        /// <returns></returns>
        public static HpInstanceObject Create(string assestName, GameObject hp)
        {
            HpInstanceObject instanceObject = GameFramework.ReferencePool.Acquire<HpInstanceObject>();
            instanceObject.Initialize(assestName, hp);
            instanceObject.hp = hp;
            // Reading MeshRenderer.material gives this renderer its own material instance. That
            // keeps fill values separate per bar, and is why Release destroys hpMat on its own.
            instanceObject.hpMat = hp.GetComponent<MeshRenderer>().material;
            return instanceObject;
        }

        //释放对象
        public override void Release(bool isShutdown)
        {
            UnityEngine.Object.Destroy(hpMat);
            UnityEngine.Object.Destroy(hp);
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            if (hp != null)
            {
                hp.SetActive(true);
                // Fill 1 means a full bar, matching the ratio ReduceHp writes.
                hpMat.SetFloat("_CurrValue", 1);
                hpMat.renderQueue = 3500;
            }
         
        }

        public override void OnUnspawn()
        {
            base.OnUnspawn();
            if (hp !=null)
            {
                hp.SetActive(false);
            }
        }
    }
}
