/*
 * Shows the reward of the current order delivery. Before the delivery end time, it shows an
 * in-progress state with a countdown, and after it a delivered state. In both cases the variant is
 * chosen by the reward's product id. The timer's time-up signal re-runs refresh, so the view
 * switches to delivered when the countdown ends. Collecting tells OrdersManager to collect the
 * reward, refreshes the last car, and flies the experience, crystals and product before hiding.
 */
using Sources.Builder;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.Orders;
using Sources.Builder.Orders.Rendering;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters;
using Sources.Economics.Coins.UI;
using Sources.Economics.Experience.UI;
using Sources.Economics.Sales.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.PopUps.OrdersPopUp
{
	public class OrdersDeliveryPopUp : PopUp
	{
		[StateLayoutEnum]
		public enum OrderDeliveryStates
		{
			InProgressCrystals,
			InProgressCrystalsBrick,
			InProgressCrystalsBucket,
			InProgressCrystalsSaw,
			DeliveredCrystals,
			DeliveredCrystalsBrick,
			DeliveredCrystalsBucket,
			DeliveredCrystalsSaw,
		}
		
		public StateLayout deliveryStateLayout;
		
		[Header("OrdersDeliveryPopUp config")]
		public CandyButton collectButton;
		public BackwardTimer backwardTimer;
		public ExperienceFlyAnimation flyAnimation;

		/// <summary>
		/// Set on the first collect click and never cleared. It blocks refresh and further clicks
		/// while the fly animation plays.
		/// </summary>
		private bool isCollectAnimationActive;

		private void Start()
		{
			title = Translation._("Reward");
			collectButton.signalOnClick.AddListener(onCollectButtonClick);
			
			refresh();
			backwardTimer.signalOnTimeUp.AddListener(refresh);
		}

		private void refresh()
		{
			if (isCollectAnimationActive)
			{
				return;
			}

			PlayerOrderReward reward = OrdersManager.Instance.getCarReward();
			if (reward == null)
			{
				Debug.LogWarning("The reward is missing!");
				return;
			}
			long endTime = OrdersManager.Instance.getDeliveryEndTime();
			long now = TimeUtilsMS.Now;
			int productId = reward.productId;

			// When now equals endTime exactly, the delivery still counts as in progress and the
			// timer is started.
			if(now>endTime)
			{
				// Product ids 4, 5 and 6 select the Brick, Bucket and Saw variants. Any other id,
				// including 0, uses the plain crystals state.
				if(productId == 4)
				{
					deliveryStateLayout.setState(OrderDeliveryStates.DeliveredCrystalsBrick);
				}
				else if (productId == 5){
					deliveryStateLayout.setState(OrderDeliveryStates.DeliveredCrystalsBucket);
				}
				else if (productId == 6){
					deliveryStateLayout.setState(OrderDeliveryStates.DeliveredCrystalsSaw);
				}
				else
				{
					deliveryStateLayout.setState(OrderDeliveryStates.DeliveredCrystals);
				}
			}
			else
			{
				backwardTimer.startTimer(endTime);
				if(productId == 4)
				{
					deliveryStateLayout.setState(OrderDeliveryStates.InProgressCrystalsBrick);
				}
				else if (productId == 5){
					deliveryStateLayout.setState(OrderDeliveryStates.InProgressCrystalsBucket);
				}
				else if (productId == 6){
					deliveryStateLayout.setState(OrderDeliveryStates.InProgressCrystalsSaw);
				}
				else
				{
					deliveryStateLayout.setState(OrderDeliveryStates.InProgressCrystals);
				}
			}
		}

		private void onCollectButtonClick()
		{
			if (isCollectAnimationActive)
			{
				return;
			}

			isCollectAnimationActive = true;
			
			PlayerOrderReward reward = OrdersManager.Instance.getCarReward();
			if (reward == null)
			{
				hideInitiated();
				return;
			}
			
			// A productId of 0 leaves productInfo null, so the fly animation gets no product.
			BarnProduct productInfo = null;
			if (reward.productId != 0)
			{
				productInfo = RulesManager.Instance.rules.getProductInfo(reward.productId);
			}
			// The reward object and product info are read before collecting, and the reward is
			// still used afterwards for the fly animation.
			OrdersManager.Instance.collectCarReward();

			if (OrdersCarBuilding.lastCar != null)
			{
				OrdersCarBuilding.lastCar.refreshInCar();
			}

			// hideInitiated runs only from the completion callback, so the pop-up stays open until
			// the animation finishes.
			flyAnimation.fly(
				transform, 
				reward.experience, 
				reward.crystals, 
				productInfo,
				() =>
				{
					hideInitiated();
					return;
				}
			);
		}

		public static void createPopUp(GameScene parent, PopUp.Callback<OrdersDeliveryPopUp> callback)
		{
			openPopUp<OrdersDeliveryPopUp>(parent, "OrdersDeliveryPopUp", callback);
		}
	}
}
