/*
 * Shows the player's orders as pointers on a map, together with a panel for the selected order's
 * products, rewards and ordering hero. Each pointer slot is indexed by order id. Start wires the
 * buttons and pointers, asks OrdersManager to close expired orders, draws the pointers, picks an
 * active one, and subscribes refreshOrders to manager updates; OnDisable removes that
 * subscription. Once the popup is fully visible, it asks the manager for new orders and animates
 * their pins one by one. While that happens, a request counter blocks refreshOrders. The selected
 * slot is also kept in a static field, so reopening the popup can restore the earlier selection.
 */
using System.Collections.Generic;
using Sources.Builder.Barn.Routes;
using Sources.Builder.Entities;
using Sources.Builder.FarmLevel;
using Sources.Builder.Orders;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Crystals.Routes;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;
using UnityEngine;

namespace Sources.PopUps.OrdersPopUp {
    public class OrdersPopUp : PopUp {
        /// <summary>
        /// These static hooks are called only when set: after Start finishes, after new orders are
        /// requested on full visibility, and after a pointer click.
        /// </summary>
        public static Callback<OrdersPopUp> hookOnPopUpCreated;
        public static CallbackVoid hookOnPopUpOpened;
        public static CallbackVoid hookOnOrderSelected;

        /// <summary>
        /// When set, Start selects no pointer and no new orders are generated or animated.
        /// </summary>
        public static bool tutorialNoNewOrders;

        [StateLayoutEnum]
        public enum OrderActiveStates {
            CanceledOrder = 0,
            NormalOrder = 1,
            NoOrderSelected = 3,
        }

        [StateLayoutEnum]
        public enum OrderProductsQuantity {
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6,
            Seven = 7,
            Eight = 8,
            Nine = 9
        }

        public StateLayout activeOrderstateLayout;
        public StateLayout activeProductQuantityLayout;

        [Header("Right Panel config")]
        public CandyLabel crystalsLabel;
        public CandyLabel experienceLabel;
        public CandyLabel heroNameTopLabel;

        [Header("Active Hero Bottom config")]
        public CandyLabel activeHeroNameLabel;
        public CandyLabel activeHeroTextLabel;
        public UI2DSprite activeHeroPhoto;
        public List<Sprite> activeHeroPossiblePhotos;
        
        [Header("Buttons config")]
        public CandyButton sendOrderButton;
        public GGButton deleteOrderButton;
        public CandyButton speedUpButton;
        [Header("Sounds")] public AudioClip soundNewOrderPin;

        /// <summary>
        /// Rows are matched to products by index: row i shows product i. There must be at least as
        /// many rows as the largest order has products.
        /// </summary>
        public List<OrdersOneProduct> productsList = new List<OrdersOneProduct>();
        /// <summary>
        /// Pointers are indexed by order id, because drawPointer uses orderId directly as the list
        /// index. Start gives each pointer its own index as id.
        /// </summary>
        public List<OrdersOnePointer> pointers = new List<OrdersOnePointer>();

        /// <summary>
        /// Worked example: three new orders start their pins at 0, 0.2 and 0.4 s. The last pin
        /// finishes at 0.9 s, and the orders are saved at 1.0 s.
        /// </summary>
        private const float ONE_ORDER_APPEAR_TIME = 0.5f;
        private const float ORDERS_APPEAR_DELAY = 0.2f;

        public Sources.Economics.Sales.UI.BackwardTimer canceledOrderTimer;
        public UTweenManager tween;

        public Signal<PlayerOrderReward> signalShowOrderDeliveryAnimation = new Signal<PlayerOrderReward>();
        public SignalVoid signalOnSendClick = new SignalVoid();

        /// <summary>
        /// Static, so the selection outlives this popup instance; selectOnePointer reads it when
        /// the next instance starts.
        /// </summary>
        private static int lastActivePointerId = -1;
        /// <summary>
        /// -1 means nothing is selected; getPointer returns null for it and for any other index out
        /// of range.
        /// </summary>
        private int activePointerId = -1;

        /// <summary>
        /// A counter rather than a flag, so overlapping enable/disable pairs balance out.
        /// refreshOrders does nothing while it is above zero.
        /// </summary>
        private int animationModeRequests;

        /// <summary>
        /// Ids drawn during the current redraw pass; hideUnusedPointers hides every slot not listed
        /// here.
        /// </summary>
        private readonly List<int> visiblePointers = new List<int>();

        private OrdersOnePointer getPointer(int pointerId) {
            if (pointerId >= 0 && pointerId < pointers.Count) {
                return pointers[pointerId];
            }

            return null;
        }

        /// <summary>
        /// Returns the selected pointer only while it is visible. If a hidden slot is still
        /// selected, the buttons and panels act as if nothing were selected.
        /// </summary>
        private OrdersOnePointer getActivePointer() {
            OrdersOnePointer result = getPointer(activePointerId);
            if (result != null && result.isVisible) {
                return result;
            }

            return null;
        }

        private void Start() {
            title = Translation._("Orders");

            sendOrderButton.signalOnClick.AddListener(onSendButtonClick);
            deleteOrderButton.signalOnClick.AddListener(onDeleteButtonClick);
            speedUpButton.signalOnClick.AddListener(onSpeedUpButtonClick);

            canceledOrderTimer.signalOnTimeUp.AddListener(onOrderRemovedFromMap);

            for (int i = 0; i < pointers.Count; i++) {
                OrdersOnePointer info = pointers[i];

                // Each pointer learns its slot index here, and that index is the id it reports in
                // signalPoinerClick.
                info.init(this, i);
                info.signalPoinerClick.AddListener(onPointerClick);
            }

            // Runs before the first draw, so refreshOrders reads the order list after the manager
            // has closed expired orders.
            closeExpiredOrders();

            refreshOrders();
            // Selection comes after drawing, because it relies on the visibility and readiness
            // that drawPointer sets.
            selectOnePointer();
            
            // Subscribed only after the initial draw; OnDisable removes it.
            OrdersManager.Instance.signalOnOrdersUpdated.AddListener(refreshOrders);

            if (hookOnPopUpCreated != null) {
                hookOnPopUpCreated(this);
            }
        }

        private void OnDisable() {
            OrdersManager.Instance.signalOnOrdersUpdated.RemoveListener(refreshOrders);
        }

        protected override void onPopUpFullyVisible() {
            createNewOrders();

            if (hookOnPopUpOpened != null) {
                hookOnPopUpOpened();
            }
        }

        /// <summary>
        /// The order of preference is: the previous selection if it is ready for shipping; then the
        /// first ready pointer in slot order; then the previous selection if it is merely visible.
        /// Otherwise activePointerId stays as it was. Example: last = 2 and not ready, slot 1
        /// ready, so slot 1 is chosen.
        /// </summary>
        private void selectOnePointer() {
            if (tutorialNoNewOrders) {
                return;
            }

            OrdersOnePointer lastActivePointer = getPointer(lastActivePointerId);

            if (lastActivePointer != null && lastActivePointer.isReadyForShipping()) {
                setActivePointer(lastActivePointer.id);
            } else {
                bool selected = false;

                foreach (OrdersOnePointer nextPointer in pointers) {
                    if (nextPointer.isReadyForShipping()) {
                        setActivePointer(nextPointer.id);
                        selected = true;
                        break;
                    }
                }

                if (!selected && lastActivePointer != null && lastActivePointer.isVisible) {
                    setActivePointer(lastActivePointer.id);
                }
            }
        }

        private void closeExpiredOrders() {
            OrdersManager.Instance.closeExpiredOrders();
        }

        private void createNewOrders() {
            if (tutorialNoNewOrders) {
                return;
            }

            // These orders are not saved yet; showNewOrdersAnimation saves them only after every
            // pin has appeared.
            List<OneOrder> ordersToShow = OrdersManager.Instance.generateNewOrders();

            if (ordersToShow.Count > 0) {
                showNewOrdersAnimation(ordersToShow);
            }
        }

        private void showNewOrdersPin(float delay, OneOrder order) {
            // Each pin is drawn only when its delay has elapsed, so pointers appear one at a time,
            // each with its own sound.
            tween.delayTime(delay, () => {
                OrdersOnePointer onePointer = drawPointer(order);
                onePointer.animateAppear(ONE_ORDER_APPEAR_TIME);
                SoundManager.playEffect(soundNewOrderPin);
            });
        }

        private void showNewOrdersAnimation(List<OneOrder> ordersToShow) {
            // Animation mode stops manager updates from redrawing pointers out of the manager's
            // list while pins are still appearing.
            enableAnimationMode();
            float delay = 0;

            for (int i = 0; i < ordersToShow.Count; i++) {
                if (i > 0) {
                    delay += ORDERS_APPEAR_DELAY;
                }

                showNewOrdersPin(delay, ordersToShow[i]);
            }

            // Waits for the last pin to finish plus 0.1 s. For two orders that is 0.2 + 0.5 + 0.1
            // = 0.8 s.
            float animationHideTime = delay + ONE_ORDER_APPEAR_TIME + 0.1f;

            tween.delayTime(animationHideTime, () => {
                // The orders are saved before animation mode is released, so the refresh that
                // disableAnimationMode triggers sees them.
                OrdersManager.Instance.saveGeneratedOrders(ordersToShow);
                disableAnimationMode();
            });
        }

        private void refreshOrders() {
            if (animationModeRequests > 0) {
                return;
            }

            // Pointers are redrawn first, because both panel methods read the active pointer's
            // order info and visibility.
            redrawPointers();
            changeRightPanel();
            setActiveHeroInfo();
        }

        public void enableAnimationMode() {
            animationModeRequests++;
        }

        /// <summary>
        /// Must be paired with enableAnimationMode. The deferred refresh runs only when the count
        /// drops exactly to zero.
        /// </summary>
        public void disableAnimationMode() {
            animationModeRequests--;
            if (animationModeRequests == 0) {
                refreshOrders();
            }
        }

        /// <summary>
        /// A ready order is sent through the manager; if a reward comes back, the delivery
        /// animation signal fires and the popup hides. Any other state offers to buy the missing
        /// products. On success it re-reads the order by id and calls itself with that order, so an
        /// order that is still not ready leads to another purchase offer.
        /// </summary>
        private void sendOrder(OneOrder order) {
            if (order.state == OrderState.ReadyForShipping) {
                PlayerOrderReward res = OrdersManager.Instance.sendOrder(order.orderId);
                if (res != null) {
                    signalShowOrderDeliveryAnimation.Invoke(res);
                    hide();
                }
            } else {
                List<ProductQuantity> missingProducts = OrdersManager.Instance.getMissingIngredients(order);
                var referer = new PurchaseReferer(RefererCategory.BuilderOrders, "BuilderOrders_SendOrder");
                BuyMissingBarnProductsRoute.buyMissingProducts(missingProducts, referer, (bool success) => {
                    if (success) {
                        OneOrder updatedOrder = OrdersManager.Instance.getOrderStateById(order.orderId);
                        sendOrder(updatedOrder);
                    }
                });
            }
        }

        private void onSendButtonClick() {
            // Raised even when no visible pointer is selected.
            signalOnSendClick.Invoke();

            OrdersOnePointer activePointer = getActivePointer();
            if (activePointer != null) {     
                OneOrder order = activePointer.getOrderInfo();
                sendOrder(order);
            }
        }

        private void onSpeedUpButtonClick() {
            OrdersOnePointer activePointer = getActivePointer();
            if (activePointer != null) {
                OneOrder order = activePointer.getOrderInfo();
                // Speed-up applies only to canceled orders; any other state is ignored.
                if (order != null && order.state == OrderState.CanceledOrder) {
                    int speedUpPrice = order.speedUpPrice;
                    var referer = new PurchaseReferer(RefererCategory.BuilderOrders, "BuilderOrders_SpeedUp");

                    // The price is read once, so the manager charge and the analytics log use the
                    // same number.
                    EnsureEnoughCrystalsRoute.ensureEnough(speedUpPrice, referer, (bool success) => {
                        if (success) {
                            // The pointer id is passed as the order slot, which matches the order
                            // id because pointers are indexed by order id.
                            OrdersManager.Instance.speedUpCanceledOrder(activePointer.id, speedUpPrice);
                            // Reuses the timer-expiry path: closes expired orders and generates
                            // replacements with their pin animation.
                            onOrderRemovedFromMap();
                            
                            AnalyticsManager.Instance.logInnerCurrencyUsage(speedUpPrice, PaymentCurrency.Crystals, referer);
                        }
                    });
                }
            }
        }

        private void onDeleteButtonClick() {
            OrdersOnePointer activePointer = getActivePointer();
            if (activePointer != null) {
                OrdersManager.Instance.cancelOrder(activePointer.id);
            }
        }

        /// <summary>
        /// Reached when the canceled-order timer runs out (wired in Start) and after a successful
        /// speed-up.
        /// </summary>
        private void onOrderRemovedFromMap() {
            closeExpiredOrders();
            createNewOrders();
        }

        /// <summary>
        /// Активирует одно из трех состояний нижней панели:
        ///     NoOrderSelected - нет ни одного активного заказа (такого не должно быть)
        ///     CanceledOrder - активный заказ отменен, уже нет нужных ингредиентов, но можно его ускорить
        ///     NormalOrder - активный заказ не отменен
        /// Устанавливает соответствующие данные об этом заказе в нижней панели.
        /// </summary>
        private void changeRightPanel() {
            OrdersOnePointer activePointer = getActivePointer();
            
            if (activePointer == null) {
                activeOrderstateLayout.setState(OrderActiveStates.NoOrderSelected);
                return;
            }

            OrdersManager manager = OrdersManager.Instance;
            OneOrder order = activePointer.getOrderInfo();
            OrderState state = order.state;
            // NotReady and ReadyForShipping share the normal layout. Any other non-canceled state
            // leaves the layout as it was, but still fills the reward labels below.
            if (state == OrderState.ReadyForShipping || state == OrderState.NotReady) {
                //заказ не отменен
                redrawProductPanel();
                activeOrderstateLayout.setState(OrderActiveStates.NormalOrder);
            } else if (state == OrderState.CanceledOrder) {
                //заказ отменен
                activeOrderstateLayout.setState(OrderActiveStates.CanceledOrder);
                // When this timer runs out, it fires onOrderRemovedFromMap through the listener
                // added in Start.
                canceledOrderTimer.startTimer(order.canceledOrderEndTime);
                int price = order.speedUpPrice;
                speedUpButton.setCoinsQuantity(price);
            }

            if (state != OrderState.CanceledOrder) {
                //заказ не отменен, устанавливаем информацию о кол-ве кристаллов и опыта за заказ.
                crystalsLabel.text = order.crystals.ToString();
                experienceLabel.text = order.experience.ToString();
                //и вывод имени героя-заказчика под списком ингридиентов
                int activeHeroId = activePointer.getHeroId();
                OrderHeroInfo heroInfo = manager.getHeroInfo(activeHeroId);
                heroNameTopLabel.text = Translation._("For") + " " + heroInfo.name + ":";
            }
        }

        /// <summary>
        /// Меняем иконку и текст под иконкой героя-заказчика
        /// </summary>
        private void setActiveHeroInfo() {
            OrdersOnePointer activePointer = getActivePointer();
            if (activePointer == null) {
                return;
            }

            int activeHeroId = activePointer.getHeroId();
            OrderHeroInfo heroInfo = OrdersManager.Instance.getHeroInfo(activeHeroId);
            activeHeroNameLabel.text = heroInfo.name;
            activeHeroTextLabel.text = heroInfo.dialog;
            // The hero id indexes the photo list directly, so the list needs a sprite for every
            // hero id the manager can return.
            activeHeroPhoto.sprite2D = activeHeroPossiblePhotos[heroInfo.heroId];
        }

        private void refreshPointersActiveState() {
            for (int i = 0; i < pointers.Count; i++) {
                pointers[i].setIsActive(i == activePointerId);
            }
        }

        /// <summary>
        /// The argument is a pointer slot index. It updates the static and instance selections
        /// first, because the panel methods and highlight loop read activePointerId. Visibility is
        /// not checked here, so a hidden slot is treated as no selection.
        /// </summary>
        private void setActivePointer(int orderId) {
            lastActivePointerId = orderId;
            activePointerId = orderId;
            changeRightPanel();
            setActiveHeroInfo();
            refreshPointersActiveState();
        }

        private void onPointerClick(int orderId) {
            setActivePointer(orderId);
            if (hookOnOrderSelected != null) {
                hookOnOrderSelected();
            }
        }

        private OrdersOnePointer drawPointer(OneOrder oneOrder) {
            // The order id is used directly as the slot index, so it must lie within the range of
            // pointers.
            OrdersOnePointer pointer = pointers[oneOrder.orderId];
            visiblePointers.Add(oneOrder.orderId);
            pointers[oneOrder.orderId].setVisible(true);

            OrderState state = oneOrder.state;
            // NotReady, and any state not named below, keeps the UnReady look.
            var newPointerState = OrdersOnePointer.OrderPointerState.UnReady;
            if (state == OrderState.CanceledOrder) {
                newPointerState = OrdersOnePointer.OrderPointerState.WithTimer;
            } else if (state == OrderState.ReadyForShipping) {
                newPointerState = OrdersOnePointer.OrderPointerState.Ready;
            }
            var visibleParams = new OrdersOnePointer.Params {
                type = newPointerState,
                hero = (OrdersOnePointer.OrderHeroType) oneOrder.heroId,
                orderInfo = oneOrder
            };
            pointer.refreshPointer(visibleParams);
            // The highlight follows the current selection, so a pin drawn later is highlighted if
            // its slot is already selected.
            pointer.setIsActive(activePointerId == oneOrder.orderId);
            return pointer;
        }

        /// <summary>
        /// Draws every order in the manager's list, then hides every slot not drawn in this pass,
        /// including slots that were visible before.
        /// </summary>
        public void redrawPointers() {
            visiblePointers.Clear();

            OrdersManager manager = OrdersManager.Instance;
            List<OneOrder> ordersList = manager.getOrdersList();

            for (int i = 0; i < ordersList.Count; i++) {
                OneOrder oneOrder = ordersList[i];
                drawPointer(oneOrder);
            }

            hideUnusedPointers();
        }

        private void hideUnusedPointers() {
            for (int i = 0; i < pointers.Count; i++) {
                if (!visiblePointers.Contains(i)) {
                    pointers[i].setVisible(false);
                }
            }
        }

        public void redrawProductPanel() {
            OrdersOnePointer pointer = getActivePointer();

            if (pointer == null) {
                return;
            }

            OneOrder order = pointer.getOrderInfo();
            List<ProductQuantity> products = order.products;
            for (int i = 0; i < products.Count; i++) {
                ProductQuantity product = products[i];
                OrdersOneProduct productRow = productsList[i];
                var productVisibleParams = new OrdersOneProduct.Params {
                    needQuantity = product.quantity,
                    productId = product.productId
                };
                productRow.createRow(productVisibleParams);
            }

            // The count is cast to pick the layout. For example, 3 products selects Three, which
            // shows three rows.
            activeProductQuantityLayout.setState((OrderProductsQuantity) products.Count);
        }

        public static void createPopUp(GameScene parent, Callback<OrdersPopUp> callback) {
            // The popup is opened by its resource name; the callback receives the instance.
            openPopUp(parent, "OrdersPopUp", callback);
        }
    }
}
