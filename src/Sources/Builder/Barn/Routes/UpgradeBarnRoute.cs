/*
 * Upgrades the barn to its next capacity level. The upgrade info comes from BarnManager, and
 * without it the route reports false at once. The price popup lets the player buy required tools
 * one at a time or press upgrade, and after each purchase attempt the popup opens again.
 */
using Sources.Builder.Entities;
using Sources.Economics.Transactions;
using Sources.PopUps.BarnPopUp;

namespace Sources.Builder.Barn.Routes
{
	public class UpgradeBarnRoute
	{
		private CallbackSuccess _callback;
		private BarnCapacityInfo upgradeInfo;

		public static void startUpgradeBarnRoute(CallbackSuccess callback)
		{
			UpgradeBarnRoute route = new UpgradeBarnRoute();
			route._callback = callback;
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
			upgradeInfo = BarnManager.Instance.getBarnUpgradeInfo();
			if (upgradeInfo == null)
			{
				onCancel();
			}
			else
			{
				openUpgradePricePopUp();
			}
		}

		private void onBuySingleTool(BarnProductPurchase productPurchase)
		{
			// Each purchase path passes its own referer name, which BuyBarnProductRoute logs with
			// the crystals spent.
			BuyBarnProductRoute.buyProduct(productPurchase, new PurchaseReferer(RefererCategory.BuilderBarn, "BuilderBarn_BuySingleTool"), onSingleToolBought);
		}

		private void onSingleToolBought(bool isBought)
		{
			openUpgradePricePopUp();
		}

		private void onUpgradeClick()
		{
			// Asks which purchase is still needed. After each successful purchase it asks again,
			// so tools are bought one by one until none is needed, and then the upgrade itself
			// runs. A failed purchase goes back to the popup instead of ending the route.
			BarnProductPurchase productPurchase = BarnManager.Instance.getUpgradeCapacityRequiredPurchase(upgradeInfo);
			if (productPurchase == null)
			{
				performIncreaseTransaction();
			}
			else
			{
				BuyBarnProductRoute.buyProduct(productPurchase, new PurchaseReferer(RefererCategory.BuilderBarn, "BuilderBarn_Upgrade"), isSuccess =>
				{
					if (isSuccess)
					{
						onUpgradeClick();
					}
					else
					{
						openUpgradePricePopUp();
					}
				});
			}
		}

		private void performIncreaseTransaction()
		{
			if (BarnManager.Instance.upgradeBarn(upgradeInfo))
			{
				onEnd(true);
			}
			else
			{
				onCancel();
			}
		}

		private void openUpgradePricePopUp()
		{
			BarnIncreaseMPopUp.Params p = new BarnIncreaseMPopUp.Params { upgradeInfo = upgradeInfo };
			BarnIncreaseMPopUp.createPopUp(GameScene.activeScene, p, popup =>
			{
				popup.signalOnBuySingleTool.AddListener(onBuySingleTool);
				popup.signalOnUpgradeClick.AddListener(onUpgradeClick);
				popup.signalOnClose.AddListener(onCancel);
			});
		}
	}
}
