/*
 * Marks a spot on the walking graph as a position on the edge between vertices a and b, computes
 * its screen position lazily, and tells whether two spots share an edge.
 */
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Walking
{
    public class GraphPoint
    {
        public readonly GraphVertex a;
        public readonly GraphVertex b;
        public readonly Vector3 point;

        private bool has_screen_point = false;
        private Vector3 _screenPoint;

        public GraphPoint(GraphVertex a, GraphVertex b, Vector3 point)
        {
            this.a = a;
            this.b = b;
            this.point = point;
        }

        public Vector3 screenPoint
        {
            get
            {
                // Computed on first read and cached afterwards.
                if (!has_screen_point)
                {
                    has_screen_point = true;
                    _screenPoint = Isometric.IsoToScreen(point);
                }
                return _screenPoint;
            }
        }

        /// <summary>
        /// Edge direction is ignored, and a point whose a and b are the same vertex counts as lying
        /// on any edge touching that vertex.
        /// </summary>
        public static bool isSameSegment(GraphPoint p1, GraphPoint p2)
        {
            if (p1.a.ID == p2.a.ID && p1.b.ID == p2.b.ID)
                return true;

            if (p1.a.ID == p2.b.ID && p1.b.ID == p2.a.ID)
                return true;

            if (p1.a.ID == p1.b.ID)
            {
                if (p1.a.ID == p2.a.ID || p1.a.ID == p2.b.ID)
                    return true;
            }

            if (p2.a.ID == p2.b.ID)
            {
                if (p2.a.ID == p1.a.ID || p2.a.ID == p1.b.ID)
                    return true;
            }

            return false;
        }
    }

}
