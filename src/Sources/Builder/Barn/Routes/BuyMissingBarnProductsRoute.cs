/*
 * Buys a list of barn products one after another, each through its own BuyBarnProductRoute, and
 * reports true only when every one was bought. The first failed or cancelled purchase ends the
 * chain with false, and later products are not offered. An empty list reports true at once.
 */
using System.Collections.Generic;
using Sources.Builder.Entities;
using Sources.Economics.Transactions;

namespace Sources.Builder.Barn.Routes
{
	public class BuyMissingBarnProductsRoute
	{
		private CallbackSuccess _callback;
		private PurchaseReferer referer;
		/// <summary>
		/// Index into listToBuy of the purchase now in progress; it advances each time a purchase
		/// finishes.
		/// </summary>
		private int nextId;
		private List<BarnProductPurchase> listToBuy;

		private BuyMissingBarnProductsRoute()
		{
		}

		public static void buyMissingProducts(List<BarnProductPurchase> missingProducts, PurchaseReferer referer, CallbackSuccess callback)
		{
			BuyMissingBarnProductsRoute route = new BuyMissingBarnProductsRoute();
			route._callback = callback;
			route.listToBuy = missingProducts;
			route.referer = referer;
			route.start();
		}

		public static void buyMissingProducts(List<ProductQuantity> missingProducts, PurchaseReferer referer, CallbackSuccess callback)
		{
			// Turns the missing ingredient quantities into purchases through BarnManager before
			// starting the chain.
			buyMissingProducts(BarnManager.Instance.getPurchasesFromMissingIngredients(missingProducts), referer, callback);
		}

		private void onEnd(bool isSuccess)
		{
			if (_callback != null)
			{
				_callback(isSuccess);
				_callback = null;
			}
		}

		private void onPurchaseFinished(bool success)
		{
			nextId++;
			if (success)
			{
				processNextProduct();
			}
			else
			{
				onEnd(false);
			}
		}

		private void processNextProduct()
		{
			if (nextId < listToBuy.Count)
			{
				BuyBarnProductRoute.buyProduct(listToBuy[nextId], referer, onPurchaseFinished);
			}
			else
			{
				onEnd(true);
			}
		}

		private void start()
		{
			processNextProduct();
		}
	}
}
