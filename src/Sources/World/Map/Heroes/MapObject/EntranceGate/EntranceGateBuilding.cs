/*
 * A map building whose only setup names its game object after its id, for example "EntranceGate_"
 * followed by the id.
 */
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;

namespace Sources.World.Map.Heroes.MapObject.EntranceGate
{
    public class EntranceGateBuilding : BuildingBase
    {
        protected override void onInit(SerObject obj)
        {
            gameObject.name = "EntranceGate_" + id;
        }
    }
}
