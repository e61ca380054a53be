// Stand-in for Path Creator (PathCreation), a third-party Unity asset that no registry serves: written from its
// callers in src/PathCreation/Callevik. A path runs through its anchor points as straight segments, in the creator's
// space; points, rotations and the closest distance along it are computed for real.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathCreation
{
    /// <summary>
    /// Anchors become world points through the creator's transform, and a closed path repeats its
    /// first point at the end; running segment lengths then let a binary search find the segment
    /// that holds a distance, and the point is lerped within that segment, with no control points
    /// or curve subdivision as in the asset.
    /// </summary>
    public enum PathSpace { xyz, xy, xz }
    public enum EndOfPathInstruction { Loop, Reverse, Stop }

    public class BezierPath
    {
        public bool IsClosed { get; set; }
        public PathSpace Space { get; set; }
        public List<Vector3> Anchors { get; }
        public BezierPath(IEnumerable<Vector3> points, bool isClosed = false, PathSpace space = PathSpace.xyz)
        {
            Space = space; IsClosed = isClosed;
            Anchors = points.Select(p => space == PathSpace.xy ? new Vector3(p.x, p.y, 0) : space == PathSpace.xz ? new Vector3(p.x, 0, p.z) : p).ToList();
        }
        public BezierPath(IEnumerable<Vector2> points, bool isClosed = false, PathSpace space = PathSpace.xy) : this(points.Select(p => (Vector3)p), isClosed, space) { }
        public BezierPath(IEnumerable<Transform> transforms, bool isClosed = false, PathSpace space = PathSpace.xy) : this(transforms.Select(t => t.position), isClosed, space) { }
        public BezierPath(Vector3 centre, bool isClosed = false, PathSpace space = PathSpace.xyz)
            : this(new[] { centre + Vector3.left * 2, centre + Vector3.left + Vector3.up, centre + Vector3.right + Vector3.down, centre + Vector3.right * 2 }, isClosed, space) { }
    }

    public class VertexPath
    {
        readonly Vector3[] points;
        readonly float[] cumulative;
        public bool isClosedLoop { get; }
        public float length => cumulative[cumulative.Length - 1];

        public VertexPath(BezierPath bezierPath, Transform transform)
        {
            var list = bezierPath.Anchors.Select(p => transform != null ? transform.TransformPoint(p) : p).ToList();
            if (bezierPath.IsClosed && list.Count > 1) list.Add(list[0]);
            if (list.Count == 0) list.Add(transform != null ? transform.position : Vector3.zero);
            points = list.ToArray();
            isClosedLoop = bezierPath.IsClosed;
            cumulative = new float[points.Length];
            for (int i = 1; i < points.Length; i++) cumulative[i] = cumulative[i - 1] + Vector3.Distance(points[i - 1], points[i]);
        }

        float Wrap(float distance, EndOfPathInstruction end)
        {
            if (length <= 0) return 0;
            switch (end)
            {
                case EndOfPathInstruction.Loop: return Mathf.Repeat(distance, length);
                case EndOfPathInstruction.Reverse: return Mathf.PingPong(distance, length);
                default: return Mathf.Clamp(distance, 0, length);
            }
        }

        int Segment(float d)
        {
            int i = Array.BinarySearch(cumulative, d);
            // A missing distance is turned into the segment that starts below it, and the clamp
            // keeps the last point in the last segment: with cumulative {0, 3, 5}, a distance of 4
            // gives segment 1, and 5 is found at index 2, which is clamped to 1.
            if (i < 0) i = ~i - 1;
            return Mathf.Clamp(i, 0, points.Length - 2);
        }

        public Vector3 GetPointAtDistance(float distance, EndOfPathInstruction end = EndOfPathInstruction.Loop)
        {
            if (points.Length == 1) return points[0];
            float d = Wrap(distance, end);
            int i = Segment(d);
            float seg = cumulative[i + 1] - cumulative[i];
            return Vector3.Lerp(points[i], points[i + 1], seg <= 0 ? 0 : (d - cumulative[i]) / seg);
        }

        public Vector3 GetDirectionAtDistance(float distance, EndOfPathInstruction end = EndOfPathInstruction.Loop)
        {
            if (points.Length == 1) return Vector3.forward;
            int i = Segment(Wrap(distance, end));
            return (points[i + 1] - points[i]).normalized;
        }

        public Quaternion GetRotationAtDistance(float distance, EndOfPathInstruction end = EndOfPathInstruction.Loop)
            => Quaternion.LookRotation(GetDirectionAtDistance(distance, end), Vector3.up);

        /// <summary>The distance along the path of the point on it nearest to p.</summary>
        public float GetClosestDistanceAlongPath(Vector3 p)
        {
            float best = 0, bestSqr = float.MaxValue;
            for (int i = 0; i < points.Length - 1; i++)
            {
                var a = points[i]; var ab = points[i + 1] - a;
                float t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
                float sqr = (a + ab * t - p).sqrMagnitude;
                if (sqr < bestSqr) { bestSqr = sqr; best = cumulative[i] + ab.magnitude * t; }
            }
            return best;
        }
    }

    public class PathCreator : MonoBehaviour
    {
        BezierPath bezier;
        VertexPath vertexPath;
        public event Action pathUpdated;
        public BezierPath bezierPath
        {
            get => bezier ??= new BezierPath(Vector3.zero);
            set { bezier = value; vertexPath = null; pathUpdated?.Invoke(); }
        }
        public VertexPath path => vertexPath ??= new VertexPath(bezierPath, transform);
    }
}
