/*
 * Working replacement of PathCreation's RoadMeshCreator example (the project's variant), written
 * from the callers: nothing is drawn; it keeps the road material and the piece it was built on.
 */
using UnityEngine;

namespace PathCreation.Examples
{
    public partial class RoadMeshCreator : MonoBehaviour
    {
        private Material m_RoadMaterial;
        private Transform m_Road;

        public void SetMaterial(Material material)
        {
            m_RoadMaterial = material;
        }

        public void CreateRoad(Transform road)
        {
            m_Road = road;
        }
    }
}
