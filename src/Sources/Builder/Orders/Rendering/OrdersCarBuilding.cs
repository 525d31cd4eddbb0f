/*
 * A map building drawn by a custom-controlled hero named "OrdersCar". On init it binds that hero
 * and clears its own sprite. It shows the reward on the car only while the world displays the
 * current player. The enabled instance is published in lastCar, so OrdersRoute can play the
 * delivery animation on it.
 */
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;
using Sources.World.Map.Heroes.MapObjects;
using Sources.World.Map.MainCharacters;
using Sources.Builder.FarmLevel;
using Sources.Builder.Entities;
using Sources.Builder.Orders.Routes;

namespace Sources.Builder.Orders.Rendering
{
    public class OrdersCarBuilding : BuildingBase
    {
        /// <summary>
        /// On disable this is cleared only while it still points to this instance, so disabling an
        /// older car leaves a newer one in place.
        /// </summary>
        public static OrdersCarBuilding lastCar = null;

        private OrdersCarHero3D car;

        public OrdersCarBuilding()
        {
        }

        protected override void onInit(SerObject isoTransform)
        {
            gameObject.name = "OrdersCarBuilding_" + id;
            initHero3DCar();
            // The car hero draws the building, which is why the building's own sprite is removed.
            isoTransform.objectTransform.sprite.sprite = null;
        }

        void OnEnable()
        {
            lastCar = this;
        }

        void OnDisable()
        {
            if (lastCar == this)
            {
                lastCar = null;
            }
        }

        void initHero3DCar()
        {
            WorldHerosController controller = worldRenderer.heroesController;
            // The cast yields null when the hero is missing or of another type, and the car is
            // then left uninitialized.
            car = controller.getCustomControlledHero("OrdersCar") as OrdersCarHero3D;
            if (car != null)
            {
                car.initCar();
                refreshInCar();
            }
        }

        public void showDeliveryAnimation(PlayerOrderReward reward, CallbackVoid callback)
        {
            // This relies on initHero3DCar having found the car. After starting the animation, it
            // moves the camera to the parent's screen position.
            car.showDeliveryAnimation(reward, callback);
            var input = parent.parent.world.worldRenderer.input;
            input.setCameraPosition(parent.screenPosition, true, null);
        }

        public void refreshInCar()
        {
            if (worldRenderer.worldState.isCurrentPlayerMode())
            {
                car.refreshRewardOnTheCar();
            }
            else
            {
                car.hideCarReward();
            }
        }

        public override AfterClickAction onClick()
        {
            // A click opens the orders flow only while the car is parked and the builder is
            // unlocked.
            if (car != null && car.isInParking && FarmLevelManager.Instance.isBuilderUnlocked())
            {
                OrdersRoute.showOrdersRoute(() => { });
            }
            return AfterClickAction.DeselectActiveBuilding;
        }
    }
}
