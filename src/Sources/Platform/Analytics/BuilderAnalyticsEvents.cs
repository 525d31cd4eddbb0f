/*
 * Lists builder analytics events grouped by area prefix: field, orders, barn, factory and animal
 * house, plus a general purchase of a missing product.
 */
namespace Sources.Platform.Analytics
{
    public enum BuilderAnalyticsEvents
    {
        Field_StartGrowing,
        Field_Gather,
        Field_SpeedUpGrowing,

        Orders_Deliver,
        Orders_RemoveOrder,
        Orders_RemoveOrderSpeedUp,

        Barn_Sell,
        Barn_IncreaseCapacity,

        Factory_StartProducing,
        Factory_SpeedUp,
        Factory_Collect,
        Factory_ExtendBox,
        Factory_ExtendShelf,

        AnimalHouse_StartProducing,
        AnimalHouse_Collect,
        AnimalHouse_SpeedUp,
        AnimalHouse_Extend,

        General_BuyMissingProduct
    }
}
