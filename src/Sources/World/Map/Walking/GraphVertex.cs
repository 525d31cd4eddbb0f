/*
 * Stores one walking-graph node: its position, owning hero, unlock day, flags and neighbour
 * distances keyed by ID, and saves it with short JSON keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.World.Map.Isometry;
using static Sources.World.Map.Entities.SerObject;

namespace Sources.World.Map.Walking
{
    public class GraphVertex : JSONSupport
    {
        public int ID;
        public Vector3 position;
        public int heroId = 0;
        public int minDay = 0;
        public bool visitorStopPoint = false;
        public bool isOnActiveWalkingPath = false;

        private bool has_screen_point = false;
        private Vector3 _screenPosition;

        /// <summary>
        /// Maps neighbour ID to edge length; Graph.connectVertex keeps both directions in step.
        /// </summary>
        public Dictionary<int, float> connections = new Dictionary<int, float>();


        public Vector3 screenPosition
        {
            get
            {
                // Computed on first read and cached; later changes to position do not refresh it.
                if (!has_screen_point)
                {
                    has_screen_point = true;
                    _screenPosition = Isometric.IsoToScreen(position);
                }
                return _screenPosition;
            }
        }

        /// <summary>
        /// Default values of vsp, md and h are left out, and connections are written as [id,
        /// distance] pairs.
        /// </summary>
        public override JSONObject toJSON()
        {
            JSONObject json = new JSONObject();
            json.set("i", ID);
            json.set("p", vector3ToJson(position));
            if (visitorStopPoint)
                json.set("vsp", visitorStopPoint);
            if (minDay > 0)
                json.set("md", minDay);
            if (heroId > 0)
                json.set("h", heroId);
            JSONArray c = new JSONArray();
            foreach (var id in connections.Keys)
            {
                float distance = connections[id];
                c.root.Add(new List<object> { id, distance });
            }
            json.set("c", c);
            return json;
        }

        /// <summary>
        /// When md or h is absent the current value is kept. Saved distances are used as stored,
        /// not recomputed from positions.
        /// </summary>
        public override void fromJSON(JSONObject obj)
        {
            ID = obj.getInt("i");
            position = vector3FromJson(obj.getObject("p"));
            visitorStopPoint = obj.getBool("vsp");
            if (obj.hasKey("md"))
                minDay = obj.getInt("md");
            if (obj.hasKey("h"))
                heroId = obj.getInt("h");
            JSONArray c = obj.getArray("c");
            for (int i = 0; i < c.Count; ++i)
            {
                JSONArray a = c.getArray(i);
                int id = a.getInt(0);
                float distance = a.getFloat(1);
                connections[id] = distance;
            }
        }

    }
}
