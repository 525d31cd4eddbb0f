/*
 * Runs the farm level-up flow. If the manager says a level-up is due, a popup with the next
 * level's info is shown; only when that popup closes is the level-up performed and the caller's
 * callback invoked. Otherwise the callback runs immediately.
 */
using Sources.PopUps.FarmLevelUpPopUp;

namespace Sources.Builder.FarmLevel.Routes {
	public class FarmLevelUpRoute {
		private GameScene _scene;
		private CallbackVoid _callback;

		private FarmLevelUpRoute() {
		}

		private void onEnd() {
			if (_callback != null) {
				// The scene reference is dropped together with the callback, so the finished route
				// keeps no reference to it.
				_callback.Invoke();
				_callback = null;
				_scene = null;
			}
		}

		private void start() {
			var param = new FarmLevelUpPopUp.Params();
			param.nextLevelInfo = FarmLevelManager.Instance.getNextLevelInfo();

			FarmLevelUpPopUp.createPopUp(_scene, param, popup => {
				popup.signalOnClose.AddListener(finishLevelUp);
			});
		}

		private void finishLevelUp() {
			FarmLevelManager.Instance.performLevelUp();
			onEnd();
		}

		private static void startLevelUpRoute(GameScene scene, CallbackVoid callback) {
			var route = new FarmLevelUpRoute();
			route._scene = scene;
			route._callback = callback;
			route.start();
		}

		private static bool isTimeToShow() {
			return FarmLevelManager.Instance.isTimeToLevelUp();
		}

		public static void route(GameScene scene, CallbackVoid callback) {
			if (isTimeToShow()) {
				startLevelUpRoute(scene, callback);
			} else {
				callback();
			}
		}
	}
}
