/*
 * Runs the orders UI flow once per call. If orders are unlocked and a car reward is waiting, the
 * delivery pop-up opens first, and when it closes the farm level-up route runs before the orders
 * pop-up. Otherwise the orders pop-up opens directly. The caller's callback fires once, when the
 * flow stops early, when the orders pop-up closes, or when a delivery animation starts.
 */
using Sources.Builder.Entities;
using Sources.Builder.Orders.Rendering;
using Sources.PopUps.OrdersPopUp;

namespace Sources.Builder.Orders.Routes
{
    public class OrdersRoute
    {
        private CallbackVoid _callback;

        private OrdersRoute()
        {
        }

        /// <summary>
        /// The callback is nulled after it runs, because both the pop-up close and the delivery
        /// animation lead here.
        /// </summary>
        private void onEnd()
        {
            if (_callback != null)
            {
                _callback();
                _callback = null;
            }
        }

        private void start()
        {
            if (!OrdersManager.Instance.isOrdersUnlocked())
            {
                onEnd();
                return;
            }
            
            var reward = OrdersManager.Instance.getCarReward();
            if (reward != null)
            {
                showCarReward();
            }
            else
            {
                showOrderPopUpIfCan();
            }
        }

        private void onCarPopUpOpened(OrdersDeliveryPopUp popup)
        {
            popup.signalOnClose.AddListener(onAfterCarReward);
        }

        private void onAfterCarReward()
        {
            FarmLevel.Routes.FarmLevelUpRoute.route(GameScene.activeScene, showOrderPopUpIfCan);
        }

        void showCarReward()
        {
            OrdersDeliveryPopUp.createPopUp(GameScene.activeScene, onCarPopUpOpened);
        }

        void showOrderPopUpIfCan()
        {
            // The reward is checked again after the delivery pop-up and the level-up route. If one
            // is still pending, the flow ends without opening the orders pop-up.
            var reward = OrdersManager.Instance.getCarReward();
            if (reward == null)
            {
                openOrdersPopUp();
            }
            else
            {
                onEnd();
            }
        }

        void onDeliveryArrived()
        {
            OrdersManager.Instance.markDeliveryAsArrived();
        }
        
        void showDeliveryAnimation(PlayerOrderReward reward)
        {
            if (OrdersCarBuilding.lastCar != null)
            {
                OrdersCarBuilding.lastCar.showDeliveryAnimation(reward, onDeliveryArrived);
            }
            // The flow ends at once without waiting for the animation. onDeliveryArrived runs
            // later, when the car calls it back.
            onEnd();
        }
        
        private void onOrdersPopUpOpened(OrdersPopUp popup)
        {
            popup.signalOnClose.AddListener(onEnd);
            popup.signalShowOrderDeliveryAnimation.AddListener(showDeliveryAnimation);
        }

        void openOrdersPopUp()
        {
            OrdersPopUp.createPopUp(GameScene.activeScene, onOrdersPopUpOpened);
        }
        
        public static void showOrdersRoute(CallbackVoid callback)
        {
            var route = new OrdersRoute();
            route._callback = callback;
            route.start();
        }
    }
}
