/*
 * Handles the player needing a life: it either spends one directly or opens the lives popup, whose
 * buttons lead to asking friends, buying a refill, a rewarded video, inviting friends, or a
 * cross-promo on close. Only one route runs at a time: _last_callback marks it as pending, and
 * callCallback reports the result and clears state. After a successful refill or video the default
 * action runs again, so a use-life route then retries spending a life.
 */
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.Platform.Ads;
using Sources.Platform.Analytics;
using Sources.Platform.CrossPromo.Routes;
using Sources.Platform.Social.Requests;
using Sources.Platform.Social.Routes;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.PopUps.LivesPopUp;

namespace Sources.Economics.Lives.Routes
{
	public class LivesRoute
	{
		private readonly GameScene _scene;
		private CallbackSuccess _last_callback;
		private Params _params;

		// ---------------------------------------------------

		public LivesRoute(GameScene scene)
		{
			_scene = scene;
		}

		// ---------------------------------------------------

		private void startRoute(Params route_params, CallbackSuccess callback)
		{
			// A start while another route is pending gets false at once, and the pending route's
			// callback stays in place.
			if(_last_callback != null) {
				callback(false);
				return;
			}

			_last_callback = callback;
			_params = route_params;

			makeDefaultAction();
		}

		public void startShowLifePopUpRoute(CallbackSuccess callback)
		{
			Params route_params = new Params();
			route_params.showPopUp = true;
			startRoute(route_params, callback);
		}

		public void startUseLifeRoute(CallbackSuccess callback)
		{
			Params route_params = new Params();
			route_params.useLife = true;
			startRoute(route_params, callback);
		}

		// ---------------------------------------------------

		private void makeDefaultAction()
		{
			if(_params.useLife) {
				tryToUseLife();
			}
			else {
				showLivesPopUp();
			}
		}

		private void tryToUseLife()
		{
			// If spending fails, the popup gives the player ways to get lives before the route
			// ends.
			if(LifeManager.Instance.useLife()) {
				success();
			}
			else {
				showLivesPopUp();
			}
		}

		private void showLivesPopUp()
		{
			LivesPopUp.createPopUp(_scene, popup => {
				popup.signalAskLivesClick.AddListener(onAskLivesClick);
				popup.signalRefillLivesClick.AddListener(onRefillClick);
				popup.signalOnClose.AddListener(showPromoOnLifeClose);
				popup.signalShowRewardedClick.AddListener(showRewardedVideo);
				popup.signalInviteFriendsClick.AddListener(onInviteFriendsClick);
			});
			AnalyticsManager.Instance.logOpenLivesPopUp();
		}

		private void onAskLivesClick()
		{
			FarmFriendsPopUp.Params route_params = new FarmFriendsPopUp.Params();
			route_params.defaultRequestType = RequestType.AskLives;
			// The route stays pending while friends are asked, and the lives popup reopens
			// afterwards.
			FarmFriendsRoute.startRoute(route_params, showLivesPopUp);
		}

		private void onInviteFriendsClick()
		{
			AnalyticsManager.Instance.logInviteFriendsAction(AnalyticsManager.InviteReferrer.Lives_Popup, AnalyticsManager.InviteType.Invite_Clicked);
			InviteFriends.showNativeInviteFriends();
			// Inviting ends the route with false right after the native dialog opens.
			cancel();
		}

		private void showPromoOnLifeClose()
		{
			AnalyticsManager.Instance.logCloseLivesPopUp();
			// A promo is shown only when no level can start and lives are at 0; every other close
			// ends the route with false.
			bool was_zero = LifeManager.Instance.lifeQuantity == 0;
			bool canStartLevel = LifeManager.Instance.canStartLevel();
			if(canStartLevel) {
				cancel();
			}
			else if(was_zero) {
				choosePromo();
			}
			else {
				cancel();
			}
		}

		private void choosePromo()
		{
			if(СustomCrossPromoRoute.hasGame()) {
				// Either promo ends the route with false when it finishes.
				СustomCrossPromoRoute.showPromo(_scene, cancel);
			}
			else {
				CrossPromoRoute.showPromo(_scene, cancel);
			}
		}

		private void onRefillClick()
		{
			InnerProduct product = LifeManager.Instance.refillLivesProduct;
			BuyInnerProductRoute.Params route_params = new BuyInnerProductRoute.Params(RefererCategory.LivesPopUp) {
				immediateTransaction = true
			};

			_scene.buyInnerProductRoute.startBuyInnerProductRoute(product, route_params, success => {
				if(!success) {
					showLivesPopUp();
				}
				else {
					LifeManager.Instance.makeLivesFull();
					// A use-life route spends a life right after the purchase; a popup-only route
					// ends with false even after a successful buy.
					if(_params.useLife) {
						makeDefaultAction();
					}
					else {
						cancel();
					}
				}
			});
		}

		private void showRewardedVideo()
		{
			RewardedAds.Instance.showVideo(
				success => {
					if(success) {
						// The granted life then either gets spent (use-life route) or the popup
						// reopens (popup-only route).
						LifeManager.Instance.returnLife();
						makeDefaultAction();
					}
					else {
						showLivesPopUp();
					}
				}
			);
		}

		private void cancel()
		{
			callCallback(false);
		}

		private void success()
		{
			callCallback(true);
		}

		private void callCallback(bool success)
		{
			// Guarded so a completion after the state has been cleared does nothing.
			if(_last_callback != null) {
				_last_callback(success);
			}

			_last_callback = null;
			_params = null;
		}

		/// <summary>
		/// useLife makes the route try to spend a life before any popup; without it the popup opens
		/// directly.
		/// </summary>
		public class Params
		{
			public bool useLife;
			public bool showPopUp;
		}
	}
}
