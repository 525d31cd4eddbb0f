/*
 * Shows the barn-is-full popup and turns its outcome into one success callback. The upgrade button
 * hands over to UpgradeBarnRoute, whose result is passed on, and closing the popup reports false.
 */
using Sources.PopUps.BarnPopUp;

namespace Sources.Builder.Barn.Routes
{
	public class BarnIsFullRoute
	{
		private CallbackSuccess _callback;

		public static void startFullBarnRoute(CallbackSuccess callback)
		{
			BarnIsFullRoute route = new BarnIsFullRoute();
			route._callback = callback;
			route.start();
		}

		private void onEnd(bool isSuccess)
		{
			// Clearing the callback after the first call keeps any later signal from reporting a
			// second result.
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

		private void updateBarn()
		{
			UpgradeBarnRoute.startUpgradeBarnRoute(onEnd);
		}

		private void onPopUpOpened(BarnIsFullMPopUp popup)
		{
			popup.signalOnUpgradeClick.AddListener(updateBarn);
			popup.signalOnClose.AddListener(onCancel);
		}

		private void start()
		{
			BarnIsFullMPopUp.createPopUp(GameScene.activeScene, onPopUpOpened);
		}
	}
}
