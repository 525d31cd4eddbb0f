/*
 * Asks the player to like the game's social page. The pop-up's like action marks the game as liked
 * and opens the page, in the platform's app when available and otherwise in the browser. miniRoute
 * is the entry point between levels. It shows the pop-up only once for the player's lifetime
 * (markShown runs before opening) and always finishes by calling the callback.
 */
using UnityEngine;

namespace Sources.Platform.Social.Routes
{
	public class LikeMiniRoute
	{
		private GameScene _scene;

		private CallbackVoid _callback;

		private LikeMiniRoute()
		{
		}

		private void onEnd()
		{
			if (this._callback != null)
			{
				this._callback();
				this._callback = null;
				this._scene = null;
			}
		}

		private void startLike()
		{
			// The game is marked liked before the page opens, so isTimeToShow won't offer the
			// prompt again.
			LikeGamePopUp.markLiked();
			LikeMiniRoute.openGroup("YOUR_FACEBOOK_PAGE_ID");
			this.onEnd();
		}

		public static void openGroup(string group_id)
		{
			// Uses the app's URL scheme when that scheme can be handled or the app package is
			// installed; otherwise it falls back to the web page address.
			if (IsPackageInstalled.canUseUrlSchema("fb://") || IsPackageInstalled.isPackageInstalled("com.facebook.katana"))
			{
				IsPackageInstalled.openUrl("fb://page/" + group_id);
			}
			else
			{
				IsPackageInstalled.openUrl("https://www.facebook.com/" + group_id + "/");
			}
		}

		public static void openGameGroup()
		{
			LikeMiniRoute.openGroup("YOUR_FACEBOOK_PAGE_ID");
		}

		private void start()
		{
			LikeGamePopUp.create(this._scene, new CallbackVoid(this.onEnd), new CallbackVoid(this.startLike), null);
		}

		public static bool isTimeToShow(MiniRouteParams args)
		{
			int playerNextLevel = LevelManager.Instance.playerNextLevel;
			// This holds only for next levels from 16 up to 49, when neither the invite nor the
			// rate pop-up was just shown, and when the prompt has never been shown or accepted.
			return !args.freshStart && !args.inviteFriendsPopUpWasJustShown && !args.rateGamePopUpWasJustShown && playerNextLevel >= 16 && playerNextLevel < 50 && !LikeGamePopUp.isShown() && !LikeGamePopUp.isLiked();
		}

		public static void startLikeRoute(GameScene scene, CallbackVoid callback)
		{
			LikeMiniRoute likeMiniRoute = new LikeMiniRoute();
			likeMiniRoute._scene = scene;
			likeMiniRoute._callback = callback;
			likeMiniRoute.start();
		}

		public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
		{
			if (LikeMiniRoute.isTimeToShow(args))
			{
				args.likePopUpWasJustShown = true;
				// The prompt is recorded as shown before the pop-up opens, so closing it without
				// liking still counts as shown.
				LikeGamePopUp.markShown();
				LikeMiniRoute.startLikeRoute(scene, callback);
				return;
			}
			callback();
		}
	}
}
