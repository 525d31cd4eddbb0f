/*
 * Runs one coin purchase at a time. Starting it stores the product, params and callback, then
 * checks coins through EnsureEnoughCoinsRoute. On enough coins, a BuyInnerProductAction is queued
 * in ApiPendingActions and analytics is logged; otherwise the purchase fails. The result is
 * reported either at once or when a success or failure popup is closed or continued. The callback
 * fires once, and the stored state is then cleared so the next purchase can start.
 */
using UnityEngine;
using Sources.Economics.Coins.Routes;
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions.PendingActions;
using Sources.Platform.Analytics;

namespace Sources.Economics.Transactions.Routes
{
	public class BuyInnerProductRoute
	{
		private readonly GameScene _scene;
		private CallbackSuccess _last_callback;
		private InnerProduct _product;
		private Params _params;

		public BuyInnerProductRoute(GameScene scene)
		{
			_scene = scene;
		}

		/// <summary>
		/// While a purchase is pending, a new call gets false at once and does not disturb the
		/// pending one.
		/// </summary>
		public void startBuyInnerProductRoute(InnerProduct product, Params args, CallbackSuccess callback)
		{
			if (_last_callback != null)
			{
				callback(false);
				return;
			}

			_last_callback = callback;
			_product = product;
			_params = args;
			startTransaction();
		}

		/// <summary>
		/// Chains referer ids. For example, serverId refill_lives with refererId shop gives
		/// "inner:refill_lives::shop", and an empty refererId gives "inner:refill_lives".
		/// </summary>
		private string getNewRefererId()
		{
			string previousRefererId = _params.refererId;
			if (string.IsNullOrEmpty(previousRefererId))
			{
				return "inner:" + _product.serverId;
			}

			return "inner:" + _product.serverId + "::" + previousRefererId;
		}

		private void startTransaction()
		{
			PurchaseReferer referer = new PurchaseReferer(_params.referer, getNewRefererId());
			EnsureEnoughCoinsRoute.ensureEnough(_product.coinsPrice, referer, delegate (bool isEnough)
			{
				if (isEnough)
				{
					BuyInnerProductAction action = new BuyInnerProductAction();
					action.product = _product;
					ApiPendingActions.Instance.addAction(action);

					onTransactionSuccess();
				}
				else
				{
					onTransactionFailed();
				}
			});
		}

		private void onTransactionSuccess()
		{
			// Logs the caller's original refererId, not the chained one built for the coins check.
			AnalyticsManager.Instance.logInnerMoneyPayment(
				_product.serverId,
				1,
				_product.coinsPrice,
				PaymentCurrency.Coins,
				_params.referer,
				_params.refererId);
			// Without confirmation info there is nothing to show, so the result is reported
			// directly, the same as an immediate transaction.
			if (_params.immediateTransaction || _product.confirmationInfo == null)
			{
				success();
			}
			else
			{
				showSuccessTransactionPopUp();
			}
		}

		private void onTransactionFailed()
		{
			if (_params.immediateTransaction || _product.confirmationInfo == null)
			{
				cancel();
			}
			else
			{
				showFailedTransactionPopUp();
			}
		}

		private void showConfirmPopUp(PurchasePopUp.Status status, UnityEngine.Events.UnityAction callback)
		{
			PurchasePopUp.Params popupParams = new PurchasePopUp.Params();
			popupParams.info = _product.confirmationInfo;
			popupParams.status = status;
			PurchasePopUp.createPopUp(_scene, popupParams, delegate (PurchasePopUp popup)
			{
				// Both close and continue invoke the callback. If both fire, the second finds
				// _last_callback already null and reports nothing.
				popup.signalOnClose.AddListener(callback);
				popup.signalContinueClick.AddListener(callback);
			});
		}

		private void showSuccessTransactionPopUp()
		{
			showConfirmPopUp(PurchasePopUp.Status.Success, success);
		}

		private void showFailedTransactionPopUp()
		{
			showConfirmPopUp(PurchasePopUp.Status.Fail, cancel);
		}

		private void cancel()
		{
			callCallback(false);
		}

		private void success()
		{
			callCallback(true);
		}

		/// <summary>
		/// Clearing _last_callback is what lets the next startBuyInnerProductRoute call through.
		/// </summary>
		private void callCallback(bool success)
		{
			CallbackSuccess callback = _last_callback;
			_last_callback = null;
			_product = null;
			_params = null;
			if (callback != null)
			{
				callback(success);
			}
		}

		/// <summary>
		/// immediateTransaction skips the popups and reports the result as soon as the coins check
		/// finishes.
		/// </summary>
		public class Params
		{
			public readonly RefererCategory referer;
			public readonly string refererId;
			public bool immediateTransaction;

			public Params(RefererCategory referer, string refererId = "")
			{
				this.referer = referer;
				this.refererId = refererId;
			}
		}
	}
}
