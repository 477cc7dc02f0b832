/*
 * A plain data holder with no behaviour. It groups a level's root GameObject with its vertex
 * paths, transforms, positions, nested float and material lists, and a float value per material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    using GameFramework.DataTable;
    using GameFramework.Resource;
    using GameFramework;
    using PathCreation;
    public class PathInfo
    {
        public GameObject levelGameObject;
        public List<VertexPath> vertexPath;
        public List<Transform> batteryList;
        public List<Vector3> coinList;
        public List<Transform> npcList;
        public List<List<float>> crossList;
        public List<Transform> maskList;
        public List<Vector3> maskPosList;
        /// <summary>
        /// Each entry of the outer list is itself a list of materials. This class sets no sizes and
        /// no pairing with the other lists.
        /// </summary>
        public List<List<Material>> matList;
        public Dictionary<Material, float> matProcess;
    }
}
