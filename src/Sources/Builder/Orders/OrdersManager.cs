/*
 * Keeps the order board in step with the player's saved builder data. Each order slot is read from
 * the active player and turned into a OneOrder whose state is CanceledOrder, ReadyForShipping or
 * NotReady. Player actions (cancel, speed up, ship, create, collect reward) are not applied here;
 * they are queued through ApiPendingActions. When Api signals a player update, activePlayer is
 * replaced and signalOnOrdersUpdated fires. init must run before the other members, since it sets
 * up the rules, the generator and activePlayer, while delivery timing lives only in memory.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

using Sources.Builder.Entities;
using Sources.Builder.Barn;
using Sources.Utilities.Loading;
using Sources.Backend.PendingActions;
using Sources.Builder.Orders.PendingActions;
using Sources.Platform.Analytics;
using Sources.World;
using Sources.World.Tasks;
using Sources.Economics.Crystals;
using Sources.Backend;

namespace Sources.Builder.Orders
{
	public class OrdersManager
	{
		private Sources.Builder.Entities.Rules rules;
		private OrdersGenerator ordersGenerator;
		private PlayerBuilder activePlayer;

		/// <summary>
		/// Length of the delivery trip started by sendOrder, in the same millisecond units as
		/// TimeUtilsMS.Now.
		/// </summary>
		private const long ORDER_DELIVERY_DURATION = 20000;
		/// <summary>
		/// Zero means no delivery is running; sendOrder sets it to the current time and
		/// markDeliveryAsArrived clears it.
		/// </summary>
		private long lastOrderDeliveryTime = 0;

		/// <summary>
		/// Order ids are slot indexes 0 to MAX_ORDERS - 1, and getOrdersList scans exactly this
		/// range.
		/// </summary>
		public const int MAX_ORDERS = 10;
		/// <summary>
		/// getHeroInfo maps any heroId outside 0 to MAX_HEROES - 1 to hero 0.
		/// </summary>
		public const int MAX_HEROES = 10;


		public readonly SignalVoid signalOnOrdersUpdated = new SignalVoid();


		private static OrdersManager instance;
		public static OrdersManager Instance
		{
			get
			{
				if (instance == null)
					instance = new OrdersManager();
				return instance;
			}
		}



		public OrdersManager()
		{
		}

		/// <summary>
		/// Call once before using the manager. The direct onPlayerUpdated call sets activePlayer
		/// from the current player, and the listener keeps it current afterwards. Reading rules
		/// here loads the rules file synchronously if it isn't loaded yet.
		/// </summary>
		public void init()
		{
			ordersGenerator = new OrdersGenerator();
			rules = RulesManager.Instance.rules;

			onPlayerUpdated(Api.Instance.currentPlayer);
			Api.Instance.signalPlayerUpdated.AddListener(onPlayerUpdated);
		}



		/// <summary>
		/// A cancelled order stays blocked until canceledTime plus cancelOrderWaitTime. Its
		/// speed-up price is the crystal cost of the time left: cancelled at 1000 with a wait of
		/// 60000 and now at 31000 gives an end of 61000 and 30000 left to price.
		/// </summary>
		private void readOneOrderFromPlayer(OneOrder result, PlayerOrder playerOrder)
		{
			result.products = playerOrder.products;
			result.crystals = playerOrder.crystals;
			result.experience = playerOrder.experience;
			result.heroId = playerOrder.heroId;


			// Any positive canceledTime marks the order cancelled, even after the wait has passed;
			// closeExpiredOrders removes such orders later.
			if (playerOrder.canceledTime > 0)
			{
				result.state = OrderState.CanceledOrder;
				result.canceledOrderEndTime = playerOrder.canceledTime + rules.config.cancelOrderWaitTime;
				long remainedTime = result.canceledOrderEndTime - TimeUtilsMS.Now;
				result.speedUpPrice = CrystalsManager.Instance.getCrystalsQuantityByTime(remainedTime);
			}
			else
				fillOrderBarnState(result);
		}
		/// <summary>
		/// The state reflects only whether the barn holds every listed product at this moment, so
		/// it goes stale when barn contents change.
		/// </summary>
		private void fillOrderBarnState(OneOrder order)
		{
			if (BarnManager.Instance.hasEnoughIngredients(order.products))
				order.state = OrderState.ReadyForShipping;
			else
				order.state = OrderState.NotReady;
		}




		// Actions: Cancel or speedup canceling order
		public void cancelOrder(int orderId)
		{
			// Already cancelled orders are skipped, so a second cancel can't restart the wait;
			// unknown ids are ignored.
			OneOrder orderInfo = getOrderStateById(orderId);
			if (orderInfo != null && orderInfo.state != OrderState.CanceledOrder)
			{
				BuilderOrderCancel action = new BuilderOrderCancel
				{
					orderId = orderId,
					mode = BuilderOrderCancel.Mode.MarkAsCanceled
				};
				ApiPendingActions.Instance.addAction(action);
				AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.Orders_RemoveOrder);
			}
		}
		/// <summary>
		/// The price comes from the caller rather than being recomputed. Removal is queued only if
		/// the order is still cancelled and the player holds at least that many crystals, and the
		/// crystals travel with the action instead of being deducted here.
		/// </summary>
		public void speedUpCanceledOrder(int orderId, int crystalsPrice)
		{
			OneOrder order = getOrderStateById(orderId);
			if (order != null && order.state == OrderState.CanceledOrder && CrystalsManager.Instance.crystalsQuantity >= crystalsPrice)
			{
				BuilderOrderCancel action = new BuilderOrderCancel
				{
					orderId = orderId,
					crystals = crystalsPrice,
					mode = BuilderOrderCancel.Mode.RemoveFromMap
				};
				AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.Orders_RemoveOrderSpeedUp, crystalsPrice);
				ApiPendingActions.Instance.addAction(action);
			}
		}

		/// <summary>
		/// Queues removal of every cancelled order whose wait has ended, then saves them as one
		/// batch; saveMultipleActions runs even when nothing expired.
		/// </summary>
		public void closeExpiredOrders()
		{
			long now = TimeUtilsMS.Now;
			List<OneOrder> orders = getOrdersList();
			foreach (OneOrder order in orders)
			{
				if (order.state == OrderState.CanceledOrder && order.canceledOrderEndTime <= now)
				{
					BuilderOrderCancel action = new BuilderOrderCancel
					{
						orderId = order.orderId,
						mode = BuilderOrderCancel.Mode.RemoveFromMap
					};
					ApiPendingActions.Instance.addMultipleActions(action);
				}
			}

			ApiPendingActions.Instance.saveMultipleActions();
		}




		/// <summary>
		/// The orders are returned unsaved; callers persist them with saveGeneratedOrders.
		/// </summary>
		public List<OneOrder> generateNewOrders()
		{
			List<OneOrder> orders = ordersGenerator.generateNewOrders(activePlayer);
			foreach (OneOrder order in orders)
				fillOrderBarnState(order);
			return orders;
		}
		/// <summary>
		/// Unlike generateNewOrders, tutorial orders are saved at once whenever any are produced.
		/// </summary>
		public List<OneOrder> generateTutorialOrders()
		{
			List<OneOrder> orders = ordersGenerator.generateTutorialOrders(activePlayer);
			foreach (OneOrder order in orders)
				fillOrderBarnState(order);

			if (orders.Count > 0)
				saveGeneratedOrders(orders);

			return orders;
		}
		/// <summary>
		/// Each create action joins a batch through addMultipleActions, and the batch is saved once
		/// after the loop.
		/// </summary>
		public void saveGeneratedOrders(List<OneOrder> orders)
		{
			foreach (OneOrder order in orders)
			{
				BuilderOrderCreate createOrder = new BuilderOrderCreate
				{
					crystals = order.crystals,
					experience = order.experience,
					heroId = order.heroId,
					orderId = order.orderId,
					products = order.products,
				};
				ApiPendingActions.Instance.addMultipleActions(createOrder);
			}

			ApiPendingActions.Instance.saveMultipleActions();
		}





		/// <summary>
		/// Builds a new OneOrder on every call from activePlayer, so the result is a snapshot; an
		/// empty slot gives null.
		/// </summary>
		public OneOrder getOrderStateById(int id)
		{
			PlayerOrder order = activePlayer.getOrder(id);
			if (order != null)
			{
				OneOrder result = new OneOrder(id);

				readOneOrderFromPlayer(result, order);

				return result;
			}
			return null;
		}
		/// <summary>
		/// Empty slots are skipped, so positions in the list don't match order ids.
		/// </summary>
		public List<OneOrder> getOrdersList()
		{
			List<OneOrder> ordersStates = new List<OneOrder>();

			for (int i = 0; i < MAX_ORDERS; i++)
			{
				OneOrder orderState = getOrderStateById(i);
				if (orderState != null)
					ordersStates.Add(orderState);
			}

			return ordersStates;
		}
		public List<ProductQuantity> getMissingIngredients(OneOrder order)
		{
			return BarnManager.Instance.getMissingIngredients(order.products);
		}




		/// <summary>
		/// Only a ReadyForShipping order ships; anything else returns null. The reward is built
		/// from the order, the delivery timer starts, and the action carries the order's products
		/// as the ingredients to spend.
		/// </summary>
		public PlayerOrderReward sendOrder(int orderId)
		{
			OneOrder orderState = getOrderStateById(orderId);
			if (orderState != null && orderState.state == OrderState.ReadyForShipping)
			{
				PlayerOrderReward orderReward = ordersGenerator.createRewardForOrder(orderState);
				lastOrderDeliveryTime = TimeUtilsMS.Now;
				BuilderOrderSend action = new BuilderOrderSend
				{
					crystals = orderReward.crystals,
					experience = orderReward.experience,
					ingredients = orderState.products,
					orderId = orderId,
					rewardProduct = orderReward.productId,
				};
				ApiPendingActions.Instance.addAction(action);


				AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.Orders_Deliver);

				return orderReward;
			}

			return null;
		}
		/// <summary>
		/// Returns null until init has set activePlayer.
		/// </summary>
		public PlayerOrderReward getCarReward()
		{
			if (activePlayer == null)
				return null;
			else
				return activePlayer.orderReward;
		}

		/// <summary>
		/// With no delivery running, lastOrderDeliveryTime is 0, so this returns just
		/// ORDER_DELIVERY_DURATION.
		/// </summary>
		public long getDeliveryEndTime()
		{
			return lastOrderDeliveryTime + ORDER_DELIVERY_DURATION;
		}
		public void markDeliveryAsArrived()
		{
			lastOrderDeliveryTime = 0;
		}

		/// <summary>
		/// Queues collection only when a reward is waiting, and needs init to have set
		/// activePlayer.
		/// </summary>
		public void collectCarReward()
		{
			if (activePlayer.orderReward != null)
			{
				BuilderOrderCollectReward action = new BuilderOrderCollectReward();
				ApiPendingActions.Instance.addAction(action);
			}
		}


		public bool isOrdersUnlocked()
		{
			return TaskManager.Instance.isTaskDone(19);
		}





		/// <summary>
		/// Ids outside the valid range fall back to hero 0, and each branch fills the translated
		/// dialogue, the name and the matching id.
		/// </summary>
		public OrderHeroInfo getHeroInfo(int heroId)
		{
			if (heroId >= OrdersManager.MAX_HEROES || heroId < 0)
				heroId = 0;

			OrderHeroInfo result = new OrderHeroInfo();
			if (heroId == 0)
			{
				result.dialog = Translation._("Oh, well, that you deliver again. Mom asked me to buy some products at the fair, but it's so far to ride a bike.");
				result.name = Translation._("Nicholas");
				result.heroId = 0;
			}
			else if (heroId == 1)
			{
				result.dialog = Translation._("My animals are very hungry. I almost forgot about my lunch today. Can you bring me something from the farm?");
				result.name = Translation._("Uncle");
				result.heroId = 1;
			}
			else if (heroId == 2)
			{
				result.dialog = Translation._("It's so amazing when products are delivered to me, rather than I am delivering them. Hope your delivery of the product is no worse than my shipping from the warehouse.");
				result.name = Translation._("Grace");
				result.heroId = 2;
			}
			else if (heroId == 3)
			{
				result.dialog = Translation._("I hope you remember what I have ordered. I'm so scattered that again forgot something. However no, I remember everything ... Oh, no! I forgot to turn off the iron at home.");
				result.name = Translation._("William");
				result.heroId = 3;
			}
			else if (heroId == 4)
			{
				result.dialog = Translation._("Could you deliver me some crops from the farm? Unfortunately, I and your dad are very busy and can not get into the store to buy foods.");
				result.name = Translation._("Mom");
				result.heroId = 4;
			}
			else if (heroId == 5)
			{
				result.dialog = Translation._("I am writing a fantastic article about how you help your grandparents. It will be a sensation. Could you, please, send me the products you had grown up on your farm?");
				result.name = Translation._("Reporter");
				result.heroId = 5;
			}
			else if (heroId == 6)
			{
				result.dialog = Translation._("We have a very nice village and there are no extraordinary cases, but I will be tonight in the police department. It would be great to get the delivery of your fresh produce.");
				result.name = Translation._("Policemen");
				result.heroId = 6;
			}
			else if (heroId == 7)
			{
				result.dialog = Translation._("Did you know that doctors have a quick metabolism? I'm kidding, I just love farm products.");
				result.name = Translation._("Doctor");
				result.heroId = 7;
			}
			else if (heroId == 8)
			{
				result.dialog = Translation._("There are rumors about your farm even to a neighboring school. I am a teacher of literature in high school. I would really like to taste what you are growing at a farm.");
				result.name = Translation._("Teacher");
				result.heroId = 8;
			}
			else if (heroId == 9)
			{
				result.dialog = Translation._("I am from the Institute of Molecular Physics. We have a meeting today, it will take some time. Can you please deliver us some products for approximately 50 scientists?");
				result.name = Translation._("Scientist");
				result.heroId = 9;
			}
			return result;
		}


		/// <summary>
		/// Order state is always read through activePlayer, so lists read after this signal reflect
		/// the update.
		/// </summary>
		private void onPlayerUpdated(Player player)
		{
			activePlayer = player.builder;

			signalOnOrdersUpdated.Invoke();
		}
	}
}
