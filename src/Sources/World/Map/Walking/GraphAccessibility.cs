/*
 * Holds two parts of the route search. GraphAccessibility keeps a list of ints for each unordered
 * vertex pair, stored under the same pair number Graph uses to de-duplicate edges, and saves those
 * lists to JSON. GraphAStar runs one A* search over a Graph. buildTrace seeds both ends of the
 * start edge and repeatedly expands the open vertex with the lowest estimated total. It records
 * the cheapest arrival at either end of the destination edge and stops once no open vertex can
 * beat it, then walks cameFrom links back into a GraphTrace. The search fields are set afresh by
 * buildTrace before each search loop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sources.World.Map.Walking
{

    

    public class GraphAccessibility: JSONSupport
    {

        private readonly Dictionary<int, List<int>> points = new Dictionary<int, List<int>>();

        /// <summary>
        /// Orders the pair first so (a,b) and (b,a) give the same key. Example: (7,3) becomes
        /// 3*100000+7 = 300007.
        /// </summary>
        public static int getVertexPairHash(int vertexA, int vertexB)
        {
            if (vertexA > vertexB)
            {
                int t = vertexB;
                vertexB = vertexA;
                vertexA = t;
            }
            return vertexA * 100000 + vertexB;
        }

        public static int getGraphPointHash(GraphPoint p)
        {
            return getVertexPairHash(p.a.ID, p.b.ID);
        }

        /// <summary>
        /// Returns null when nothing is stored for the pair in either order.
        /// </summary>
        public List<int> getPointsBetweenVertecies(int vertexA, int vertexB)
        {
            int hash = getVertexPairHash(vertexA, vertexB);

            List<int> list = null;
            points.TryGetValue(hash, out list);
            return list;
        }

        public void setPointsBetweenVertecies(int vertexA, int vertexB, List<int> pointsList)
        {
            int hash = getVertexPairHash(vertexA, vertexB);
            points[hash] = pointsList;
        }

        /// <summary>
        /// Each entry is written as a [key, list] pair; null lists are omitted.
        /// </summary>
        public override JSONObject toJSON()
        {

            var p = new JSONArray();
            foreach( var kv in points)
            {
                int key = kv.Key;
                List<int> v = kv.Value;
                if(v != null){
                    p.root.Add(new List<object> { key, v });
                }
            }

            JSONObject json = new JSONObject();
            json.set("points", p);

            return json;
        }

        /// <summary>
        /// Adds to the existing entries. Malformed pairs and null or empty lists are skipped, so
        /// only non-empty lists are restored.
        /// </summary>
        public override void fromJSON(JSONObject obj)
        {

            JSONArray p = obj.getArray("points");
            if( p != null)
            {
                for(int i=0; i<p.Count; i++)
                {
                    JSONArray pair = p.getArray(i);
                    if(pair != null && pair.Count >= 2)
                    {
                        int key = pair.getInt(0);
                        List<int> v = JSONArray.readInt( pair.getArray(1));
                        if(v != null && v.Count > 0)
                        {
                            points[key] = v;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Graph.buildTrace creates one of these per route request.
    /// </summary>
    public class GraphAStar
    {
        private readonly Graph graph;

        private GraphVertex shortest_last = null;
        private Dictionary<int, GraphVertex> closedSet;
        private Dictionary<int, GraphVertex> openSet;
        private Dictionary<int, GraphVertex> cameFrom;
        private Dictionary<int, float> gScore;
        private Dictionary<int, float> fScore;
        private GraphPoint start;
        private GraphPoint end;
        /// <summary>
        /// Cost of the best complete route found so far; -1 means none yet.
        /// </summary>
        private float shortest_route = -1.0f;

        
        public GraphAStar(Graph graph)
        {
            this.graph = graph;
        }
        
        /// <summary>
        /// When start and end lie on the same edge no vertex is needed, so the trace keeps its
        /// empty vertex list.
        /// </summary>
        private GraphTrace getSuperShortPathIfExists()
        {
            if (GraphPoint.isSameSegment(start, end))
            {
                return new GraphTrace(start, end);
            }
            return null;
        }

        /// <summary>
        /// Stores value only when it is the first value or lower than the current one. The return
        /// value tells the caller whether going through the current vertex is an improvement.
        /// </summary>
        private bool setGScrore(int id, float value)
        {
            if(!gScore.ContainsKey(id))
            {
                gScore[id] = value;
                return true;
            }
            if(gScore[id] > value)
            {
                gScore[id] = value;
                return true;
            }
            return false;
        }

        private void setFScrore(int id, float value)
        {
            if (!fScore.ContainsKey(id))
            {
                fScore[id] = value;
            } else if( fScore[id] > value)
            {
                fScore[id] = value;
            }
        }
        
        private float heuristic_cost_estimate(GraphVertex v)
        {
            return Vector3.Distance(v.position, end.point);
        }

        /// <summary>
        /// Linear scan for the open vertex with the lowest fScore; on ties the first one found
        /// wins. Returns null only for an empty open set, which the caller's loop condition rules
        /// out.
        /// </summary>
        private GraphVertex getNextVertex()
        {
            GraphVertex candidate = null;
            float minimumScrore = 0.0f;
            foreach(var kv in openSet)
            {
                int id = kv.Key;
                GraphVertex v = kv.Value;
                float score = fScore[id];
                if ( score < minimumScrore || candidate == null)
                {
                    minimumScrore = score;
                    candidate = v;
                }
            }
            return candidate;
        }

        /// <summary>
        /// Stops once the cheapest open estimate exceeds a known route. The current vertex is the
        /// minimum, so no other open vertex scores lower.
        /// </summary>
        private bool isTimeToFinishSearch(GraphVertex current)
        {
            float routeScrore = fScore[current.ID];
            if (shortest_route > 0.0f && routeScrore > shortest_route)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows cameFrom from the final vertex back to a start vertex, so track runs from the
        /// destination end toward the start. Start vertices have no cameFrom entry, which ends the
        /// loop.
        /// </summary>
        private GraphTrace reconstruct_path(GraphVertex current)
        {
            List<GraphVertex> list = new List<GraphVertex> { current };
            while (cameFrom.ContainsKey(current.ID))
            {
                current = cameFrom[current.ID];
                list.Add(current);
            }

            var track = new GraphTrace(start, end);
            track.track = list;
            return track;
        }

        /// <summary>
        /// Only the two ends of the destination edge can complete a route, whose cost adds the
        /// straight hop to end.point. Example: gscore 12 at a vertex 3 units from end.point gives
        /// 15, which is kept if it is lower than the current best.
        /// </summary>
        private void checkIfPathFound(GraphVertex v, float gscore)
        {
            if (v.ID == end.a.ID || v.ID==end.b.ID)
            {
                float fscore = gscore + Vector3.Distance(v.position, end.point);
                if (shortest_route < 0.0f || shortest_route > fscore)
                {
                    shortest_route = fscore;
                    shortest_last = v;
                }
            }
        }

        /// <summary>
        /// Returns null if either point is null or if no destination end is reached.
        /// </summary>
        public GraphTrace buildTrace(GraphPoint start_point, GraphPoint end_point, int heroId)
        {
            if (start_point == null || end_point == null)
                return null;

            start = start_point;
            end = end_point;

            GraphTrace trace = getSuperShortPathIfExists();
            if (trace != null)
                return trace;

            shortest_route = -1.0f;
            shortest_last = null;

            closedSet = new Dictionary<int, GraphVertex>();
            openSet = new Dictionary<int, GraphVertex>();
            // Both ends of the start edge are seeded, each at its straight distance from
            // start.point, because the walker may head either way along the edge.
            openSet[start.a.ID] = start.a;
            openSet[start.b.ID] = start.b;

            cameFrom = new Dictionary<int, GraphVertex>();

            gScore = new Dictionary<int, float>();

            var start_a = graph.getVertex(start.a.ID);
            var start_b = graph.getVertex(start.b.ID);

            setGScrore(start_a.ID, Vector3.Distance(start_a.position, start.point));
            setGScrore(start_b.ID, Vector3.Distance(start_b.position, start.point));

            fScore = new Dictionary<int, float>();
            var h1 = heuristic_cost_estimate(start_a);
            var h2 = heuristic_cost_estimate(start_b);
            setFScrore(start_a.ID, gScore[start_a.ID] + h1);
            setFScrore(start_b.ID, gScore[start_b.ID] + h2);

            // A start vertex that is also a destination end can complete a route before any
            // expansion.
            checkIfPathFound(start_a, gScore[start_a.ID]);
            checkIfPathFound(start_b, gScore[start_b.ID]);

            while (openSet.Count > 0)
            {
                GraphVertex current = getNextVertex();
                if (isTimeToFinishSearch(current))
                {
                    return reconstruct_path(shortest_last);
                }
                openSet.Remove(current.ID);
                closedSet[current.ID] = current;

                // Seeded vertices enter the open set without a usability check, so it is applied
                // here before expanding.
                if(!graph.isVertexActive(current, heroId))
                    continue;

                foreach (var kv in current.connections)
                {
                    int neighbourID = kv.Key;
                    float distanceBetweenNeighbours = kv.Value;


                    if (closedSet.ContainsKey(neighbourID))
                        continue;


                    GraphVertex neighbour = graph.getVertex(neighbourID);


                    // Unusable neighbours are closed at once, so this search never reconsiders
                    // them.
                    if (!graph.isVertexActive(neighbour, heroId))
                    {
                        closedSet[neighbourID] = neighbour;
                        continue;
                    }


                    var tentative_gScore = gScore[current.ID] + distanceBetweenNeighbours;

                    if (!openSet.ContainsKey(neighbourID))
                    {
                        openSet[neighbourID] = neighbour;
                    }

                    // The predecessor and scores change only when this route to the neighbour is
                    // shorter than any seen before.
                    if (setGScrore(neighbourID, tentative_gScore))
                    {
                        var tentative_fScore = tentative_gScore + heuristic_cost_estimate(neighbour);
                        cameFrom[neighbourID] = current;
                        setFScrore(neighbourID, tentative_fScore);
                        checkIfPathFound(neighbour, tentative_gScore);
                    }

                }
            }


            // The open set emptied without the early stop; return the best route if one was found.
            if (shortest_route > 0.0f)
            {
                return reconstruct_path(shortest_last);
            }
            return null;
        }
    }
}
