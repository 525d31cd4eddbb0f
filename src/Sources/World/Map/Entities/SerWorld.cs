/*
 * Holds a whole location: the root object group, the navigation graph, the accessibility graph and
 * the camera borders. These four are the only parts written to and read from JSON. The other
 * fields exist only at runtime. rebuildReferences fills the stateGroups and idObjects lookups from
 * the root group and must run after root is set, which both fromJSON and clone do.
 */
using System.Collections.Generic;
using UnityEngine;

using Sources.World.Map.Viewer;

using Sources.World.Map.Walking;

namespace Sources.World.Map.Entities
{
    /** Описывает всю игровую локацию */
    public class SerWorld : JSONSupport
    {
        /** Корневая группа обьектов локации */
        public SerGroup root;

        /** Навигационная сетка */
        public Graph graph;

        /** Сетка доступности (не на проходимость игроком) */
        public GraphAccessibility graphAccessibility;

        /** Границы камеры */
        public List<SerCameraBorderInfo> cameraBorder;

        // runtime поля
        public Transform worldTransform;
        public WorldRenderer worldRenderer;
        /// <summary>
        /// Maps statesGroupId to its group; filled by rebuildReferences, where a later group with
        /// the same id replaces an earlier one.
        /// </summary>
        public Dictionary<string, SerGroup> stateGroups = new Dictionary<string, SerGroup>();
        /// <summary>
        /// Maps object id to object, filled the same way, so duplicate ids keep the last object.
        /// </summary>
        public Dictionary<string, SerObject> idObjects = new Dictionary<string, SerObject>();
        public Dictionary<string, string> worldState;
        public Dictionary<string, string> heroSpawningPoints;

        public SerWorld()
        {
            // nop
        }

        /** копирует описание мира */
        public SerWorld clone()
        {
            SerWorld world = new SerWorld();
            // Only root is copied through clone(). The graph, accessibility graph and camera
            // borders are assigned as they are, and runtime fields such as worldState are not
            // carried over.
            world.root = root.clone();
            world.graph = graph;
            world.graph.releaseTrack();
            world.graphAccessibility = graphAccessibility;
            world.cameraBorder = cameraBorder;
            // Indexes the cloned root so that stateGroups and idObjects refer to the copies.
            world.rebuildReferences();
            return world;
        }

        public override JSONObject toJSON()
        {
            JSONObject obj = new JSONObject();
            obj.set("root", root.toJSON());
            obj.set("graph", graph.toJSON());
            obj.set("graphAccessibility", graphAccessibility.toJSON());
            obj.set("camera", JSONArray.toArray(cameraBorder));
            return obj;
        }

        private void rebuildReferences()
        {
            root.setParentWorld(this);
            foreach (SerGroup serGroup in root.stateGroups)
            {
                // Groups without a statesGroupId are not indexed.
                if (serGroup.statesGroupId != null)
                {
                    stateGroups[serGroup.statesGroupId] = serGroup;
                }
            }
            foreach (SerObject serObject in root.idObjects)
            {
                idObjects[serObject.id] = serObject;
            }
        }

        public override void fromJSON(JSONObject obj)
        {
            root = JSONObject.read<SerGroup>(obj.getObject("root"));
            graph = JSONObject.read<Graph>(obj.getObject("graph"));
            graphAccessibility = JSONObject.read<GraphAccessibility>(obj.getObject("graphAccessibility"));
            cameraBorder = JSONArray.read<SerCameraBorderInfo>(obj.getArray("camera"));
            // Runs last, once root has been read.
            rebuildReferences();
        }
    }
}
