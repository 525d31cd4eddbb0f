/*
 * Offers one hour of free unlimited lives to players returning after a long absence. miniRoute
 * passes straight on when offline or when isTimeForULives says no; otherwise a short-lived
 * instance keeps the scene and callback, shows the offer popup, and on accept queues an
 * UnlimitedLivesGiftAction before finishing.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Lives.PendingActions;
using Sources.Economics.Transactions;
using Sources.Platform.CrossPromo.Routes;

namespace Sources.Economics.Lives.Routes
{
	public class FreeULivesRoute
	{
		GameScene _scene;
		CallbackVoid _callback;

		#region Constants
		private const long SINCE_LAST_LAUNCH = 259200000; // 72 hours
		private const int GIVE_HOURS = 1;

		#endregion

		private FreeULivesRoute()
		{}

		/// <summary>
		/// Clearing the callback makes the route finish at most once and drops the scene reference.
		/// </summary>
		private void onEnd()
		{
			if(_callback != null) {
				_callback();
				_callback = null;
				_scene = null;
			}
		}

		private void start()
		{
			FreeUlivesPopUp.create(_scene, GIVE_HOURS, getLives);
		}

		private void getLives()
		{
			// 60 * 60 * 1000 ms is one hour, matching the GIVE_HOURS value shown in the popup.
			BonusGift gift = new BonusGift(){
				unlimitedLivesTime = 60 * 60 * 1000,
			};

			UnlimitedLivesGiftAction action = new UnlimitedLivesGiftAction() {
				gift = gift,
			};
			ApiPendingActions.Instance.addAction(action);
			onEnd();
		}

		public static bool isTimeForULives()
		{
			if(LifeManager.Instance.isUnlimitedLives()) {
				return false;
			}
			// Only players whose next level is 16 or higher qualify.
			if(LevelManager.Instance.playerNextLevel < 16) {
				return false;
			}

			Player currentPlayer = Api.Instance.currentPlayer;

			long lastLaunchTime = currentPlayer.previousLaunch;
			long timeFromLastLaunch = TimeUtilsMS.Now - lastLaunchTime;
			long timeFromLastULife = TimeUtilsMS.Now - currentPlayer.unlimitedLifesStartTime;
			// Both gaps must exceed 72 hours: a last launch 80 h ago with unlimited lives started
			// 50 h ago gives false.
			if(timeFromLastLaunch > SINCE_LAST_LAUNCH && timeFromLastULife > SINCE_LAST_LAUNCH) {
				return true;
			}

			return false;
		}

		#region Route

		public static void startULivesRoute(GameScene scene, CallbackVoid callback)
		{
			FreeULivesRoute instance = new FreeULivesRoute();
			instance._scene = scene;
			instance._callback = callback;
			instance.start();
		}

		public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
		{
			if(!ApiOnline.isOnline) {
				callback();
				return;
			}

			bool isTimeForULives = FreeULivesRoute.isTimeForULives();
			if(!isTimeForULives) {
				callback();
				return;
			}

			FreeULivesRoute.startULivesRoute(scene, callback);
		}
		#endregion
	}
}
