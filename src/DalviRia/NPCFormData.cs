/*
 * Wraps the NPC Transform that NPCForm reads from its open data; the Transform is fixed at
 * construction and read-only afterward.
 */
using UnityEngine;
namespace DalviRia
{
    public class NPCFormData
    {
        private Transform npcTransform;
        public NPCFormData(Transform npcTransform)
        {
            this.npcTransform = npcTransform;
        }

        public Transform NPCTransform
        {
            get
            {
                return npcTransform;
            }
        }
    }
}
