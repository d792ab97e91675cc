// Stands in for ZestKit's Spline: a Catmull-Rom path through its nodes (straight lines if asked), walked by distance.
using System;
using UnityEngine;

namespace Prime31.ZestKit
{
    public class Spline
    {
        private readonly Vector3[] _nodes;
        private readonly bool _straight;
        private float[] _ends;

        public Spline(Vector3[] nodes, bool useBezier = false, bool useStraightLines = false)
        {
            _nodes = nodes;
            _straight = useStraightLines;
        }

        /// <summary>Measures the segments so that getPointOnPath moves evenly along the path.</summary>
        public void buildPath()
        {
            _ends = new float[_nodes.Length - 1];
            float total = 0f;
            for (int i = 0; i < _ends.Length; i++)
            {
                total += (_nodes[i + 1] - _nodes[i]).magnitude;
                _ends[i] = total;
            }
            for (int i = 0; i < _ends.Length; i++)
            {
                _ends[i] = total > 0f ? _ends[i] / total : (i + 1f) / _ends.Length;
            }
        }

        /// <summary>The point at fraction t (clamped to 0..1) of the path.</summary>
        public Vector3 getPointOnPath(float t)
        {
            if (_ends == null)
            {
                buildPath();
            }
            t = Math.Clamp(t, 0f, 1f);
            int i = 0;
            while (i < _ends.Length - 1 && t > _ends[i])
            {
                i++;
            }
            float start = i == 0 ? 0f : _ends[i - 1];
            float u = _ends[i] > start ? (t - start) / (_ends[i] - start) : 1f;
            Vector3 p1 = _nodes[i], p2 = _nodes[i + 1];
            if (_straight)
            {
                return p1 + (p2 - p1) * u;
            }
            Vector3 p0 = i > 0 ? _nodes[i - 1] : p1 * 2f - p2;
            Vector3 p3 = i + 2 < _nodes.Length ? _nodes[i + 2] : p2 * 2f - p1;
            float u2 = u * u, u3 = u2 * u;
            return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2 + (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f;
        }
    }
}
