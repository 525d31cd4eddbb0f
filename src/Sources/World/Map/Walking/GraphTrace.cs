/*
 * Result of a route search: start and end points plus the vertices between them, empty for a
 * same-edge route.
 */
using System.Collections.Generic;

namespace Sources.World.Map.Walking
{
    public class GraphTrace
    {
        public GraphPoint startPoint;
        public GraphPoint endPoint;
        public List<GraphVertex> track = new List<GraphVertex>();

        public GraphTrace(GraphPoint start, GraphPoint end)
        {
            startPoint = start;
            endPoint = end;
        }
    }
}
