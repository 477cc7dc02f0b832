/*
 * Working replacement of PathCreation's RoadMeshCreator example (the project's variant), written
 * from the callers: nothing is drawn, so both calls do nothing.
 */
using UnityEngine;

namespace PathCreation.Examples
{
    public partial class RoadMeshCreator : MonoBehaviour
    {
        public void SetMaterial(Material material)
        {
        }

        public void CreateRoad(Transform road)
        {
        }
    }
}
