/*
 * Plain Unity component holding serialized public fields, with no behaviour of its own.
 */
using UnityEngine;

namespace Sources.World.Map.Buildings {
    public class MapBuilding : MonoBehaviour {
        public MapBuildingType type;
        public int id = -1;
    }
    
    
}
