/*
 * NPC entity whose circle shadow child "shadow" stays hidden on show until ShowCircleShader turns
 * it on with a given sprite sorting order.
 */
using UnityEngine;

namespace DalviRia
{
    public class NPC : EntityBase
    {
        private GameObject circleShadow;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            circleShadow = this.transform.Find("shadow").gameObject;
        }

        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            circleShadow.SetActive(false);
        }

        public void ShowCircleShader(int orderLayer)
        {
            circleShadow.SetActive(true);
            circleShadow.GetComponent<SpriteRenderer>().sortingOrder = orderLayer;
        }
    }
}
