/*
 * Logs the player in to the social network and out of it, keeping the backend session and the
 * merged-profile record in step. logIn finishes at once if already logged in. Otherwise it signs
 * in, clears the merged-profile id, switches the backend to the social login, reloads friends in
 * the background, and runs SocialEnsureProfilesMergedRoute. logOut clears the local social state
 * only after the sign-out succeeds.
 */
using UnityEngine;

namespace Sources.Platform.Social.Routes
{
	public class SocialLoginRoute
	{
		private GameScene _scene;

		private CallbackSuccess _callback;

		private SocialLoginRoute()
		{
		}

		private void onEnd(bool success)
		{
			if (this._callback != null)
			{
				this._callback(success);
				this._callback = null;
				this._scene = null;
			}
		}

		private void loginStart()
		{
			this._scene.loading.show();
			SocialAuthenticate.Instance.logIn(new CallbackSocialAuthData(delegate(SocialAuthData data)
			{
				this._scene.loading.hide();
				// Null data means the sign-in failed or was cancelled, and the caller gets false.
				if (data != null)
				{
					// The merged id is cleared first so that startRoute below always runs the
					// merge check for this account.
					SocialEnsureProfilesMergedRoute.onLogIn();
					ApiAuth.Instance.makeSocialLoggenIn(data);
					// The friends reload isn't awaited; the route goes on at once.
					FriendsManager.Instance.forceReloadFriends(delegate
					{
						Debug.Log("Friends updated");
					});
					SocialEnsureProfilesMergedRoute.startRoute(data, delegate(SocialEnsureProfilesMergedRoute.Result result)
					{
						// When another player was kept, the session is authenticated again and the
						// first scene is reopened through the loading task.
						if (result.isReloginRequired)
						{
							ApiAuth.Instance.reAuthenticateUsingData(LoadGame.getOpenFirstSceneTask(), delegate
							{
							});
						}
						else
						{
							this.onEnd(true);
						}
					});
				}
				else
				{
					this.onEnd(false);
				}
			}));
		}

		private void start()
		{
			if (ApiAuth.Instance.isSocialLoggedIn)
			{
				this.onEnd(true);
			}
			else
			{
				this.loginStart();
			}
		}

		public static void logIn(GameScene scene, CallbackSuccess callback)
		{
			new SocialLoginRoute
			{
				_scene = scene,
				_callback = callback
			}.start();
		}

		public static void logOut(GameScene scene, CallbackSuccess callback)
		{
			scene.loading.show();
			SocialAuthenticate.Instance.logOut(delegate(bool success)
			{
				scene.loading.hide();
				if (success)
				{
					ApiAuth.Instance.makeSocialLoggedOut();
					SocialEnsureProfilesMergedRoute.onLogOut();
					callback(true);
				}
				else
				{
					callback(false);
				}
			});
		}
	}
}
