/*
 * Numbers map building kinds explicitly, from 0 for None up to 9 for the entrance gate.
 */
namespace Sources.World.Map.Buildings
{
    public enum MapBuildingType
    {
        None = 0,
        Field = 1,
        Barn = 2,
        Factory = 3,
        AnimalHouse = 4,
        Orders = 5,
        OrdersCar = 6,
        GrowUpEventBuilding = 7,
        FarmName = 8,
        EntranceGate = 9
    }
}
