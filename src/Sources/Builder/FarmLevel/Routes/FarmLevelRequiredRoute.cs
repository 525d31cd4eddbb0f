/*
 * Checks that the farm has reached a required level and reports the outcome through a success
 * callback. If the current level is at least the required one, the callback gets true at once.
 * Otherwise a popup naming the required level is shown, and false is reported when it closes.
 */
using Sources.PopUps.FarmLevelUpPopUp;

namespace Sources.Builder.FarmLevel.Routes {
	public class FarmLevelRequiredRoute {
		private int levelId = -1;

		private CallbackSuccess _callback;

		private FarmLevelRequiredRoute() {
		}

		private void onEnd(bool result) {
			// Clearing the callback after invoking it makes it fire at most once per route.
			if (_callback != null) {
				_callback.Invoke(result);
				_callback = null;
			}
		}

		private void start() {
			var level = FarmLevelManager.Instance.farmLevel;
			if (level >= levelId) {
				onEnd(true);
			} else {
				openPopUp();
			}
		}

		private void onPopUpClose() {
			onEnd(false);
		}

		private void openPopUp() {
			var param = new FarmLevelRequiredPopUp.Params();
			param.levelId = levelId;
			FarmLevelRequiredPopUp.createPopUp(GameScene.activeScene, param, popup => {
				popup.signalOnClose.AddListener(onPopUpClose);
			});
		}

		public static void ensureLevelReached(int level, CallbackSuccess callback) {
			var route = new FarmLevelRequiredRoute();
			route.levelId = level;
			route._callback = callback;
			route.start();
		}
	}
}
