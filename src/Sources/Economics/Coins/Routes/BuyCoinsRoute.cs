/*
 * Runs the coin purchase flow: starting it saves the callback and opens the coin packs popup, and
 * either purchase signal starts a payment for the chosen product. Success or closing the popup
 * resolves the callback once, and a failed payment reopens the popup. Popup opens, closes and
 * successful purchases are logged to analytics with the referer. While a callback is pending, new
 * starts get false immediately.
 */
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.PopUps.CoinsPacksPopUp;
using Sources.Platform.Analytics;

namespace Sources.Economics.Coins.Routes
{
	public class BuyCoinsRoute
	{
		public class Params
		{
			public readonly RefererCategory referer;
			public readonly string refererId;

			public Params(RefererCategory referer, string refererId = "")
			{

				this.referer = referer;
				this.refererId = refererId;
			}
		}

		private readonly GameScene _scene;

		private CallbackSuccess _last_callback;

		private Params _params;

		public BuyCoinsRoute(GameScene scene)
		{
			_scene = scene;
		}

		public void startBuyCoinsRoute(Params args, CallbackSuccess callback)
		{
			if (_last_callback != null)
			{
				callback(false);
				return;
			}

			_last_callback = callback;
			_params = args;

			showChooseCoinsWindow();
		}

		private void showChooseCoinsWindow()
		{
			// Runs every time the popup is shown, including after a failed payment, so one route
			// can log several opens.
			AnalyticsManager.Instance.logOpenCoinsPopup(_params.referer, _params.refererId);

			CoinsPacksPopUp.createPopUp(
				_scene,
				(popup) =>
				{
					popup.signalOnClose.AddListener(cancel);
					// Both signals lead to the same payment, tagged with the variant of the popup
					// that was clicked.
					popup.signalCoinsClick.AddListener((purchase) => makePurchase(purchase, popup.popUpVariant));
					popup.signalCoinsPackClick.AddListener(purchase => makePurchase(purchase, popup.popUpVariant));
				});
		}

		private void makePurchase(CoinsPurchase coins_info, PaymentsManager.CoinsPopUpVariant popUpVariant)
		{
			var route_params = new PaymentRoute.Params(_params.referer, _params.refererId);

			route_params.product = coins_info.product;

			_scene.paymentRoute.startPaymentRoute(
				route_params,
				(success) =>
				{
					if (success)
					{
						this.success();
						// This is logged only after the callback has run.
						AnalyticsManager.Instance.logCoinsPurchaseSuccess(route_params.product.id, popUpVariant);
					}
					else
					{
						showChooseCoinsWindow();
					}
				});
		}

		private void cancel()
		{
			AnalyticsManager.Instance.logCloseCoinsPopup(_params.referer, _params.refererId);
			callCallback(false);
		}

		private void success()
		{
			callCallback(true);
		}

		private void callCallback(bool success)
		{
			if (_last_callback != null)
				_last_callback(success);

			_last_callback = null;
		}
	}
}
