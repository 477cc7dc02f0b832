/*
 * MonoBehaviour that only holds a SkeletonGraphic reference and has no logic.
 */
using Spine.Unity;
using UnityEngine;


namespace DalviRia
{
    public class InitForm : MonoBehaviour
    {
        public SkeletonGraphic InitSpine;
    }
}
