/*
 * Holds the walking graph: numbered vertices joined by two-way weighted edges, named vertices
 * keyed by track id, and a current day that gates which vertices count as usable. Callers create
 * and link vertices. They then snap world positions onto the nearest edge with getNearestPoint and
 * pass the two resulting points to buildTrace, which runs GraphAStar against this graph.
 * buildTrace writes currentDay and isVertexActive reads it, so the day of the last route request
 * also governs later nearest-point and traversal queries. The vertex set and the track-id table
 * round-trip through toJSON and fromJSON.
 */
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Sources.World.Map.Walking.Graph;

namespace Sources.World.Map.Walking
{

    public class Graph: JSONSupport
    {
        public int currentDay = 0;
        /// <summary>
        /// IDs start at 1 and only grow; fromJSON raises this past the largest loaded ID so new
        /// vertices never reuse one.
        /// </summary>
        private int nextId = 1;
        private readonly Dictionary<int, GraphVertex> vertex = new Dictionary<int, GraphVertex>();
        private readonly Dictionary<string, GraphVertex> trackIds = new Dictionary<string, GraphVertex>();

        public GraphVertex createVertex(Vector3 pos)
        {
            var v = new GraphVertex();
            v.position = pos;
            v.ID = nextId;
            ++nextId;
            vertex[v.ID] = v;
            return v;
        }

        public void setTrackId(string trackId, GraphVertex newVertex)
        {
            // Replaces any vertex already bound to the same track id; the vertex is not checked
            // for membership in this graph.
            trackIds[trackId] = newVertex;
        }

        public GraphVertex getVertexByTrackId(string trackId)
        {
            GraphVertex v = null;
            // A null track id yields null instead of reaching the dictionary, which would throw on
            // a null key.
            if (trackId != null)
                trackIds.TryGetValue(trackId, out v);
            return v;
        }

        public Dictionary<int, GraphVertex> getAllVertex()
        {
            // Returns the live dictionary rather than a copy, so a caller that edits it edits the
            // graph.
            return vertex;
        }

        public void releaseTrack()
        {
            foreach(var v in vertex.Values)
                v.isOnActiveWalkingPath = false;
        }

        /// <summary>
        /// A vertex is usable by a hero only when three conditions hold: its day gate has passed
        /// (minDay 0 means no gate), it is not flagged as on an active walking path, and its heroId
        /// equals the hero's exactly. Example: minDay 3 fails with currentDay 2 and passes with
        /// currentDay 3.
        /// </summary>
        public bool isVertexActive(GraphVertex v, int heroId)
        {
            if( (v.minDay != 0 && currentDay < v.minDay) || v.isOnActiveWalkingPath)
                return false;
            return v.heroId == heroId;
        }

        public GraphVertex getVertex(int id)
        {
            GraphVertex v = null;
            if (vertex.ContainsKey(id))
                v = vertex[id];
            return v;
        }

        /// <summary>
        /// Self links are ignored. The edge is stored on both vertices with the same straight-line
        /// length, so connections stay symmetric, and re-linking only overwrites the distance.
        /// </summary>
        public void connectVertex(GraphVertex a, GraphVertex b)
        {
            if (a.ID == b.ID)
                return;
            float distance = (b.position - a.position).magnitude;
            a.connections[b.ID] = distance;
            b.connections[a.ID] = distance;
        }


        /// <summary>
        /// day_id is stored before the search because the A* run checks each vertex with
        /// isVertexActive. A fresh GraphAStar is made on every call, so no search state carries
        /// over between requests.
        /// </summary>
        public GraphTrace buildTrace(GraphPoint start_point, GraphPoint end_point, int day_id, TrackHeroType heroId )
        {
            currentDay = day_id;
            GraphAStar aStar = new GraphAStar(this);
            GraphTrace track = aStar.buildTrace(start_point, end_point, (int)heroId);
            return track;
        }

        

        /// <summary>
        /// Clamps to the segment: returns a when v lies behind a, b when v lies past b, and
        /// otherwise the perpendicular foot. Example: with a=(0,0,0), b=(10,0,0) and v=(4,3,0), the
        /// first dot product is 40 and the b-side one is -60, so the result is (4,0,0). With
        /// v=(-2,1,0) the first dot is -20, so a is returned.
        /// </summary>
        public static Vector3 getNearestPointInSegment(Vector3 a, Vector3 b, Vector3 v)
        {
            Vector3 line_a_to_b = b - a;
            Vector3 line_a_to_v = v - a;
            if( Vector3.Dot(line_a_to_v, line_a_to_b) <= 0.0f)
            {
                return a;
            }

            Vector3 line_b_to_v = v - b;
            if( Vector3.Dot(line_b_to_v, line_a_to_b) >=0.0f)
            {
                return b;
            }

            Vector3 projection = ProjectPointOnLine(a, line_a_to_b.normalized, v);
            return projection;
        }

        /// <summary>
        /// lineVec must be unit length, because t is used as a distance along it;
        /// getNearestPointInSegment passes a normalized vector.
        /// </summary>
        public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
        {
            //get vector from point on line to point in space
            Vector3 linePointToPoint = point - linePoint;

            float t = Vector3.Dot(linePointToPoint, lineVec);

            return linePoint + lineVec * t;
        }

        private GraphPoint getNearestGraphPointBetween(GraphVertex a, GraphVertex b, Vector3 point)
        {
            Vector3 v = getNearestPointInSegment(a.position, b.position, point);
            return new GraphPoint(a, b, v);
        }

        /// <summary>
        /// Tries every edge leaving v and keeps the closest snapped point; returns null when v has
        /// no connections.
        /// </summary>
        private GraphPoint getNearestGraphPoint_one(GraphVertex v, Vector3 point)
        {
            float shortestDistance = 0.0f;
            GraphPoint shortestPoint = null;

            foreach(var id in v.connections.Keys)
            {
                var connection = getVertex(id);

                GraphPoint p = getNearestGraphPointBetween(v, connection, point);
                float d = Vector3.Distance(p.point, point);
                if (shortestPoint==null || d < shortestDistance)
                {
                    shortestPoint = p;
                    shortestDistance = d;
                }
            }
            return shortestPoint;
        }

        /// <summary>
        /// Returns null for an empty list; vertices whose edge search yields null are skipped.
        /// </summary>
        private GraphPoint getNearestGraphPoint(List<GraphVertex> list, Vector3 point)
        {
            if (list.Count == 0)
                return null;

            float shortestDistance = 0.0f;
            GraphPoint shortestPoint = null;

            foreach (var v in list)
            {
                var p = getNearestGraphPoint_one(v, point);
                if( p != null )
                {
                    var distance = Vector3.Distance(p.point, point);

                    if (shortestPoint == null || distance < shortestDistance)
                    {
                        shortestPoint = p;
                        shortestDistance = distance;
                    }
                }
            }
            
            return shortestPoint;
        }

        /// <summary>
        /// Collects usable vertices strictly closer than search_distance (default 5) and snaps p
        /// onto the nearest edge leaving any of them. The far ends of those edges are not checked
        /// for usability. Returns null when no vertex qualifies.
        /// </summary>
        public GraphPoint getNearestPoint(Vector3 p, TrackHeroType heroType, float search_distance = 5.0f)
        {
            List<GraphVertex> list = new List<GraphVertex>();
            int heroId = (int)heroType;
            foreach( var v in vertex.Values)
            {
                if (!isVertexActive(v, heroId))
                    continue;

                float d = Vector3.Distance(p, v.position);
                if(d < search_distance)
                {
                    list.Add(v);
                }
            }

            return getNearestGraphPoint(list, p);
        }


        /// <summary>
        /// Tells traverseGraph whether a vertex joins the result, has its neighbours explored,
        /// both, or neither.
        /// </summary>
        public enum TraverseMode
        {
            PutToResultAndInvestigateNeighboors,
            PutToResult,
            InvestigateNeighboors,
            None
        }

        public delegate TraverseMode CanUseVertex(GraphVertex vertex);

        /// <summary>
        /// Unknown or unusable vertices are always None. Otherwise the predicate decides, and with
        /// no predicate every usable vertex is both kept and expanded.
        /// </summary>
        private TraverseMode canProcessVertex(int vertexId, int heroId, CanUseVertex predicate)
        {
            GraphVertex v = getVertex(vertexId);
            if (v == null || !isVertexActive(v, heroId))
                return TraverseMode.None;

            if (predicate != null)
                return predicate(v);
            return TraverseMode.PutToResultAndInvestigateNeighboors;
        }

        /// <summary>
        /// Depth-first walk from initialVertices using an explicit stack. A vertex may be pushed
        /// several times, but the explored set ensures it is judged only once. The result is
        /// de-duplicated by ID, and its order follows dictionary enumeration rather than visit
        /// order.
        /// </summary>
        public List<GraphVertex> traverseGraph
                    (List<GraphVertex> initialVertices, TrackHeroType heroType, CanUseVertex predicate = null)
        {
            Dictionary<int, GraphVertex> result = new Dictionary<int, GraphVertex>();
            HashSet<int> explored = new HashSet<int>();
            int heroId = (int)heroType;

            Stack<int> remaining = new Stack<int>();
            foreach (var v in initialVertices)
            {
                TraverseMode mode = canProcessVertex(v.ID, heroId, predicate);
                if (mode != TraverseMode.None)
                    remaining.Push(v.ID);
            }


            while (remaining.Count > 0)
            {
                int currentId = remaining.Pop();
                if (explored.Contains(currentId))
                    continue;

                GraphVertex v = getVertex(currentId);
                // The mode is re-evaluated on pop, so neighbours pushed without a check are
                // filtered here.
                TraverseMode mode = canProcessVertex(currentId, heroId, predicate);
                explored.Add(currentId);
                if (mode == TraverseMode.PutToResult || mode == TraverseMode.PutToResultAndInvestigateNeighboors)
                    result[currentId] = v;

                if (mode == TraverseMode.InvestigateNeighboors || mode == TraverseMode.PutToResultAndInvestigateNeighboors)
                {
                    foreach (var connectionId in v.connections.Keys)
                    {
                        if (!explored.Contains(connectionId))
                            remaining.Push(connectionId);
                    }
                }
            }
            return new List<GraphVertex>(result.Values);
        }

        /// <summary>
        /// Compares each bound vertex's heroId with the hero type cast to int.
        /// </summary>
        public List<string> getTrackIdsForType(TrackHeroType type)
        {
            List<string> list = new List<string>();
            int intType = (int)type;
            foreach (var kv in trackIds)
            {
                var trackId = kv.Key;
                var v = kv.Value;
                if (v.heroId == intType)
                    list.Add(trackId);
            }
            return list;
        }

        /// <summary>
        /// Writes vertices under "a" and each track binding as a [trackId, vertexId] pair under
        /// "ti", so bindings refer to vertices by ID.
        /// </summary>
        public override JSONObject toJSON()
        {
            var json = new JSONObject();

            List<GraphVertex> vertices = new List<GraphVertex>(vertex.Values);
            json.set("a", vertices);

            JSONArray tracedIds = new JSONArray();
            foreach( var kv in trackIds)
            {
                string trackId = kv.Key;
                GraphVertex v = kv.Value;
                int vertexId = v.ID;
                tracedIds.root.Add(new List<object> { trackId, vertexId });
            }
            json.set("ti", tracedIds);

            return json;
        }

        /// <summary>
        /// Merges into the current contents without clearing them. Vertices load first so that
        /// track pairs can resolve their IDs. Pairs with fewer than two entries or an unknown
        /// vertex ID are dropped. Example: loading IDs 3 and 9 into a fresh graph leaves nextId at
        /// 10.
        /// </summary>
        public override void fromJSON(JSONObject obj)
        {
            if (obj==null)
                return;

            List<GraphVertex> vertices = JSONArray.read<GraphVertex>(obj.getArray("a"));
            foreach (var v in vertices)
            {
                vertex[v.ID] = v;
                if (v.ID >= nextId)
                    nextId = v.ID + 1;
            }

            JSONArray tracedIds = obj.getArray("ti");
            if(tracedIds != null)
            {
                for(int i=0; i<tracedIds.Count; ++i)
                {
                    JSONArray info = tracedIds.getArray(i);
                    if (info.Count < 2)
                        continue;

                    string trackId = info.getString(0);
                    int vertexId = info.getInt(1);
                    var v = getVertex(vertexId);
                    if (v != null)
                    {
                        setTrackId(trackId, v);
                    }
                }
            }
        }


        /// <summary>
        /// Emits one GraphPoint per undirected edge whose two ends are both in the list, with the
        /// point placed at b's position. The GraphAccessibility pair key makes a-b and b-a count
        /// once. Edges to vertices outside the list are skipped.
        /// </summary>
        public static List<GraphPoint> convertGraphVerticesIntoConnectedPoints(List<GraphVertex> vertices)
        {
            HashSet<int> visitedVertecies = new HashSet<int>();
            Dictionary<int, GraphVertex> verticesMap = new Dictionary<int, GraphVertex>();
            List<GraphPoint> list = new List<GraphPoint>();
            foreach (var v in vertices)
            {
                verticesMap[v.ID] = v;
            }

            foreach (var a in vertices)
            {
                foreach(var connectionId in a.connections.Keys)
                {
                    int pairHash = GraphAccessibility.getVertexPairHash(a.ID, connectionId);
                    if(visitedVertecies.Contains(pairHash))
                        continue;
                    visitedVertecies.Add(pairHash);


                    GraphVertex b = null;
                    verticesMap.TryGetValue(connectionId, out b);
                    if(b != null)
                    {
                        list.Add(new GraphPoint(a, b, b.position));
                    }
                }
            }
            return list;
        }

    }
}
