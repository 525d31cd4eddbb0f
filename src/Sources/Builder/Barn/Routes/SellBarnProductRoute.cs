/*
 * Sells a barn product through a quantity popup. The popup shows the product's icon, title and
 * price per unit, and it caps the amount at what the barn holds. The chosen quantity goes to
 * BarnManager.sellProduct, whose result is reported; closing the popup reports false.
 */
using Sources.Builder.Entities;
using Sources.Platform.Analytics;
using Sources.PopUps.BarnPopUp;

namespace Sources.Builder.Barn.Routes
{
	public class SellBarnProductRoute
	{
		private CallbackSuccess _callback;
		private BarnProduct productToSell;

		private SellBarnProductRoute()
		{
		}

		public static void sellBarnProduct(BarnProduct product, CallbackSuccess callback)
		{
			SellBarnProductRoute route = new SellBarnProductRoute();
			route._callback = callback;
			route.productToSell = product;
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

		private void start()
		{
			BarnSellItemMPopUp.Params p = new BarnSellItemMPopUp.Params();
			p.icon = BarnProduct.getIcon(productToSell.id);
			p.title = productToSell.title;
			p.pricePerOne = productToSell.sellPrice;
			// The cap is read once, when the popup opens, from BarnManager's current count for
			// this product.
			p.quantityMax = BarnManager.Instance.getProductQuantity(productToSell.id);
			BarnSellItemMPopUp.createPopUp(GameScene.activeScene, p, popup =>
			{
				popup.signalOnSellClick.AddListener(performTransaction);
				popup.signalOnClose.AddListener(onCancel);
			});
		}

		private void performTransaction(int quantity)
		{
			bool isSuccess = BarnManager.Instance.sellProduct(productToSell, quantity);
			onEnd(isSuccess);
		}
	}
}
