/*
 * Lists building UI kinds: None and three field actions.
 */
namespace Sources.World.Map.Buildings.UI
{
    public enum BuildingUIType
    {
        None,

        FieldStartGrowing,
        FieldGather,
        FieldSpeedUp,
    }
}
