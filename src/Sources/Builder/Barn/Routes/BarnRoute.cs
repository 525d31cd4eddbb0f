/*
 * Drives the barn popup from opening to close. The popup is kept in lastPopUp so that sell and
 * upgrade routes started from it can refresh it when they finish. Closing runs the farm level-up
 * route first, and only when that completes are the popup hidden and the caller's callback called.
 */
using Sources.Builder.Entities;
using Sources.Builder.FarmLevel.Routes;
using Sources.PopUps.BarnPopUp;

namespace Sources.Builder.Barn.Routes
{
	/// <summary>
	/// Show popup of barn
	/// </summary>

	public class BarnRoute
	{
		private CallbackVoid _callback;
		private BarnPopUp lastPopUp;

		private BarnRoute()
		{
		}

		public static void showBarnPopUp(CallbackVoid callback)
		{
			BarnRoute route = new BarnRoute();
			route._callback = callback;
			route.start();
		}

		private void onEnd()
		{
			// lastPopUp is null until the popup opens and again after the first onEnd, so hiding
			// happens at most once.
			if (lastPopUp != null)
			{
				lastPopUp.hide();
				lastPopUp = null;
			}

			if (_callback != null)
			{
				_callback();
				_callback = null;
			}
		}

		private void start()
		{
			openPopUp();
		}

		private void updatePopUp()
		{
			if (lastPopUp != null)
			{
				lastPopUp.refreshBarn();
			}
		}

		/// <summary>
		/// isChanged is ignored, so the barn is refreshed after every sell or upgrade attempt,
		/// whatever its outcome.
		/// </summary>
		private void onBarnActionFinished(bool isChanged)
		{
			updatePopUp();
		}

		private void onProductClick(BarnProduct product)
		{
			SellBarnProductRoute.sellBarnProduct(product, onBarnActionFinished);
		}

		private void onUpgradeBarn()
		{
			UpgradeBarnRoute.startUpgradeBarnRoute(onBarnActionFinished);
		}

		private void onPopUpClose()
		{
			FarmLevelUpRoute.route(GameScene.activeScene, onEnd);
		}

		private void onPopUpOpened(BarnPopUp popup)
		{
			lastPopUp = popup;
			popup.signalOnClose.AddListener(onPopUpClose);
			popup.signalOnProductClick.AddListener(onProductClick);
			popup.signalOnUpgradeClick.AddListener(onUpgradeBarn);
		}

		private void openPopUp()
		{
			BarnPopUp.createPopUp(GameScene.activeScene, onPopUpOpened);
		}
	}
}
