/*
 * Opens the farm-friends pop-up and reports back through a single callback once the player closes
 * it or picks a friend to visit. A route object is created in startRoute. It keeps the scene, the
 * pop-up parameters and the callback, and it stays alive through the listeners it attaches to the
 * pop-up's signals. Visiting a friend opens the visit scene and then ends the route.
 */
using Sources.PopUps.FarmFriendsPopUp;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.Platform.Social.Routes
{
	public class FarmFriendsRoute
	{
		private GameScene scene;

		private CallbackVoid finalCallback;

		private FarmFriendsPopUp.Params popUpParams;

		private FarmFriendsRoute()
		{
		}

		private void onEnd()
		{
			// The callback is cleared before it is invoked, so it runs only once even if both the
			// visit and the close signals fire.
			if (this.finalCallback != null)
			{
				CallbackVoid callbackVoid = this.finalCallback;
				this.finalCallback = null;
				callbackVoid();
			}
		}

		private void onVisitFriend(PlayerShort friend)
		{
			FriendVisitScene.openVisitFriend(new FriendVisitScene.Params
			{
				friend = friend
			});
			this.onEnd();
		}

		private void onFriendsPopUpOpened(FarmFriendsPopUp popup)
		{
			popup.signalOnClose.AddListener(new UnityAction(this.onEnd));
			popup.signalOnVisitFriend.AddListener(new UnityAction<PlayerShort>(this.onVisitFriend));
		}

		private void openFriendsPopUp()
		{
			FarmFriendsPopUp.createPopUp(this.scene, this.popUpParams, new PopUp.Callback<FarmFriendsPopUp>(this.onFriendsPopUpOpened));
		}

		private void start()
		{
			this.openFriendsPopUp();
		}

		public static void startRoute(FarmFriendsPopUp.Params args, CallbackVoid callback)
		{
			FarmFriendsRoute farmFriendsRoute = new FarmFriendsRoute();
			farmFriendsRoute.scene = GameScene.activeScene;
			// Null parameters are replaced with defaults so that the pop-up always gets a Params
			// object.
			if (args == null)
			{
				args = new FarmFriendsPopUp.Params();
			}
			farmFriendsRoute.popUpParams = args;
			farmFriendsRoute.finalCallback = callback;
			farmFriendsRoute.start();
		}
	}
}
