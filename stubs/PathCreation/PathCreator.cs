/*
 * Working replacement of PathCreation's PathCreator (the project's variant), written from the
 * callers: the anchor points of a track piece in the creator's local space; path is a polyline
 * VertexPath through them in world space, built from the transform when read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public partial class PathCreator : MonoBehaviour
    {
        public List<Vector3> points;

        public VertexPath path
        {
            get
            {
                List<Vector3> world = new List<Vector3>();
                if (points != null)
                {
                    foreach (Vector3 p in points)
                    {
                        world.Add(transform.TransformPoint(p));
                    }
                }
                return new VertexPath(world);
            }
        }
    }
}
