/*
 * Working replacement of PathCreation's VertexPath (the project's variant), written from the
 * callers: a polyline through world points, measured along its segments. The pieces of a track
 * join in order into one path. Past the end or below 0, Loop wraps the distance around, Reverse
 * goes back and forth, Stop holds at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Loop,
        Reverse,
        Stop
    }

    public partial class VertexPath
    {
        private readonly List<Vector3> m_Points = new List<Vector3>();
        private readonly List<float> m_Distances = new List<float>();

        // Points in world space; a point on the one before it (where two pieces meet) is dropped.
        internal VertexPath(List<Vector3> points)
        {
            foreach (Vector3 p in points)
            {
                if (m_Points.Count == 0)
                {
                    m_Distances.Add(0f);
                }
                else
                {
                    float d = Vector3.Distance(m_Points[m_Points.Count - 1], p);
                    if (d < 0.0001f)
                    {
                        continue;
                    }
                    m_Distances.Add(length + d);
                }
                length = m_Distances[m_Distances.Count - 1];
                m_Points.Add(p);
            }
        }

        // The pieces of one track, in order, and their paths.
        public VertexPath(List<Transform> pieces, List<VertexPath> paths) : this(Join(paths))
        {
        }

        public float length { get; private set; }

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (m_Points.Count < 2)
            {
                return m_Points.Count == 0 ? Vector3.zero : m_Points[0];
            }
            dst = Clip(dst, endOfPathInstruction);
            int i = Segment(dst);
            float t = (dst - m_Distances[i]) / (m_Distances[i + 1] - m_Distances[i]);
            return m_Points[i] + (m_Points[i + 1] - m_Points[i]) * t;
        }

        // Looks along the path; its up lies in the map plane across the track (the callers tell a ball's sides by it).
        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (m_Points.Count < 2)
            {
                return Quaternion.identity;
            }
            int i = Segment(Clip(dst, endOfPathInstruction));
            Vector3 tangent = m_Points[i + 1] - m_Points[i];
            return Quaternion.LookRotation(tangent, Vector3.Cross(Vector3.up, tangent));
        }

        public float GetClosestDistanceAlongPath(Vector3 worldPoint)
        {
            float best = float.MaxValue;
            float result = 0f;
            for (int i = 0; i + 1 < m_Points.Count; i++)
            {
                Vector3 ab = m_Points[i + 1] - m_Points[i];
                float t = Mathf.Clamp01(Vector3.Dot(worldPoint - m_Points[i], ab) / ab.sqrMagnitude);
                float d = (m_Points[i] + ab * t - worldPoint).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    result = m_Distances[i] + (m_Distances[i + 1] - m_Distances[i]) * t;
                }
            }
            return result;
        }

        private static List<Vector3> Join(List<VertexPath> paths)
        {
            List<Vector3> points = new List<Vector3>();
            foreach (VertexPath path in paths)
            {
                points.AddRange(path.m_Points);
            }
            return points;
        }

        private float Clip(float dst, EndOfPathInstruction endOfPathInstruction)
        {
            if (dst >= 0f && dst <= length)
            {
                return dst;
            }
            switch (endOfPathInstruction)
            {
                case EndOfPathInstruction.Loop:
                    dst %= length;
                    return dst < 0f ? dst + length : dst;
                case EndOfPathInstruction.Reverse:
                    dst %= 2f * length;
                    if (dst < 0f)
                    {
                        dst += 2f * length;
                    }
                    return dst > length ? 2f * length - dst : dst;
                default:
                    return Mathf.Clamp(dst, 0f, length);
            }
        }

        // The index of the segment that holds the distance.
        private int Segment(float dst)
        {
            int lo = 0;
            int hi = m_Points.Count - 2;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (m_Distances[mid] <= dst)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid - 1;
                }
            }
            return lo;
        }
    }
}
