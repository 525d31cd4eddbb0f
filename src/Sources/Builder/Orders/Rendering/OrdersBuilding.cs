/*
 * A map building for orders. A click opens the orders flow when FarmLevelManager reports the
 * builder unlocked, and in every case the active building is deselected.
 */
using Sources.Builder.FarmLevel;
using Sources.Builder.Orders.Routes;
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;

namespace Sources.Builder.Orders.Rendering
{
    public class OrdersBuilding : BuildingBase
    {
        public OrdersBuilding()
        {
        }

        protected override void onInit(SerObject isoTransform)
        {
            gameObject.name = "OrdersBuilding_" + id;
        }

        public override AfterClickAction onClick()
        {
            if (FarmLevelManager.Instance.isBuilderUnlocked())
            {
                OrdersRoute.showOrdersRoute(() => { });
            }
            return AfterClickAction.DeselectActiveBuilding;
        }
    }
}
