/*
 * Buys one barn product for crystals. A confirmation popup opens, and its buy button first checks
 * the crystal balance through EnsureEnoughCrystalsRoute; only then does BarnManager make the
 * purchase. Closing the popup or lacking crystals reports false, and the purchase result is
 * reported as is.
 */
using Sources.Economics.Crystals.Routes;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;

namespace Sources.Builder.Barn.Routes
{
	public class BuyBarnProductRoute
	{
		private CallbackSuccess _callback;
		private BarnProductPurchase productToBuy;
		private PurchaseReferer referer;

		private BuyBarnProductRoute()
		{
		}

		public static void buyProduct(BarnProductPurchase purchase, PurchaseReferer referer, CallbackSuccess callback)
		{
			BuyBarnProductRoute route = new BuyBarnProductRoute();
			route._callback = callback;
			route.productToBuy = purchase;
			route.referer = referer;
			route.start();
		}

		private void onEnd(bool isSuccess)
		{
			if (_callback != null)
			{
				_callback(isSuccess);
				_callback = null;
			}
		}

		private void onCancel()
		{
			onEnd(false);
		}

		private void processTransaction()
		{
			bool isSuccess = BarnManager.Instance.buyBarnProduct(productToBuy);
			// The callback runs before the analytics call. Crystal usage is logged only for a
			// purchase that succeeded, with the product price and the referer given to buyProduct.
			onEnd(isSuccess);
			if (isSuccess)
			{
				AnalyticsManager.Instance.logInnerCurrencyUsage(productToBuy.price, PaymentCurrency.Crystals, referer);
			}
		}

		private void start()
		{
			showBuyPopUp();
		}

		private void showBuyPopUp()
		{
			BuySomethingMPopUp.Params p = new BuySomethingMPopUp.Params();
			p.productPurchase = productToBuy;
			BuySomethingMPopUp.createPopUp(GameScene.activeScene, p, popup =>
			{
				popup.signalOnClose.AddListener(onCancel);
				popup.signalOnBuyClick.AddListener(ensureEnoughCrystalsAndBuy);
			});
		}

		private void ensureEnoughCrystalsAndBuy()
		{
			EnsureEnoughCrystalsRoute.ensureEnough(productToBuy.price, referer, hasCrystals =>
			{
				// Treated as a cancel, so the caller gets false and no purchase is attempted.
				if (!hasCrystals)
				{
					onCancel();
					return;
				}

				processTransaction();
			});
		}
	}
}
