/*
 * Makes sure that the local game profile and the profile tied to a social account are reconciled.
 * The social user id whose profile has been handled is stored under "merged.profile", and
 * isProfileMerged compares the current id against it. startRoute first asks the backend for a soft
 * merge. If the backend merges by itself, the id is saved and the player is reloaded. Otherwise a
 * pop-up lets the player choose which profile to keep, and a hard merge follows. The result tells
 * the caller whether the kept player differs from the current one, in which case it must log in
 * again.
 */
using Sources.Backend.PendingActions;
using Sources.PopUps.MergeProfilesPopUp;
using Sources.PopUps.TermsOfServicePopUp;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.Platform.Social.Routes
{
	public class SocialEnsureProfilesMergedRoute
	{
		/// <summary>
		/// Every path ends through onEnd, which invokes this callback at most once.
		/// </summary>
		public delegate void Callback(SocialEnsureProfilesMergedRoute.Result result);

		public class Result
		{
			/// <summary>
			/// True only when the hard merge kept a player other than the current one.
			/// </summary>
			public bool isReloginRequired;
		}

		private SocialEnsureProfilesMergedRoute.Callback finalCallback;

		private SocialAuthData fbData;

		private GameScene scene;

		public const string MERGED_PROFILE_KEY = "merged.profile";

		private SocialEnsureProfilesMergedRoute()
		{
		}

		private void onEnd(SocialEnsureProfilesMergedRoute.Result result)
		{
			if (this.finalCallback != null)
			{
				SocialEnsureProfilesMergedRoute.Callback callback = this.finalCallback;
				this.finalCallback = null;
				callback(result);
			}
		}

		/// <summary>
		/// Ends the route without a relogin and without saving the merged id, so the check runs
		/// again the next time.
		/// </summary>
		private void onCancel()
		{
			this.onEnd(new SocialEnsureProfilesMergedRoute.Result());
		}

		private void saveProfileMergedSuccessfully()
		{
			SocialEnsureProfilesMergedRoute.setMergedProfileId(this.fbData.userId);
		}

		/// <summary>
		/// Hides the loading indicator and ends the route without a relogin, whether the backend
		/// update succeeded or not.
		/// </summary>
		private void refreshCurrentPlayerAndFinish()
		{
			this.scene.loading.show();
			ApiPendingActions.Instance.updatePlayerFromBackend(30f, delegate(bool success, JSONType json, Api.ApiRequestStatus status)
			{
				this.scene.loading.hide();
				this.onEnd(new SocialEnsureProfilesMergedRoute.Result
				{
					isReloginRequired = false
				});
			});
		}

		private void runHardMerge(MergeProfileDiff choosenProfileDiff)
		{
			this.scene.loading.show();
			Api.Instance.hardProfileMerge(this.fbData, choosenProfileDiff, delegate(bool success, MergeProfileResult result)
			{
				this.scene.loading.hide();
				// A failed call, or one the backend declined to merge, counts as a cancel.
				if (!success || !result.merge)
				{
					this.onCancel();
					return;
				}
				// If the kept player is the current one, only fresh data is needed; if it is
				// another player, the id is saved and the caller must log in again.
				if (result.mergedPlayerId == Api.Instance.currentPlayer.playerId)
				{
					this.refreshCurrentPlayerAndFinish();
				}
				else
				{
					this.saveProfileMergedSuccessfully();
					this.onEnd(new SocialEnsureProfilesMergedRoute.Result
					{
						isReloginRequired = true
					});
				}
			});
		}

		private void showMergePopUp(MergeProfileResult result)
		{
			MergeProfilesPopUp.createPopUp(this.scene, result, delegate(MergeProfilesPopUp popup)
			{
				// Choosing a profile starts the hard merge, and closing the pop-up cancels.
				popup.signalOnLoadClick.AddListener(new UnityAction<MergeProfileDiff>(this.runHardMerge));
				popup.signalOnClose.AddListener(new UnityAction(this.onCancel));
			});
		}

		private void performProfileMerge(MergeProfileResult result)
		{
			if (result.merge)
			{
				this.saveProfileMergedSuccessfully();
				this.refreshCurrentPlayerAndFinish();
			}
			else
			{
				this.showMergePopUp(result);
			}
		}

		private void startCheck()
		{
			this.scene.loading.show();
			Api.Instance.softProfileMerge(this.fbData, delegate(bool success, MergeProfileResult result)
			{
				this.scene.loading.hide();
				// A failed or empty soft-merge answer ends the route quietly with no relogin, and
				// the id isn't saved.
				if (!success || result == null)
				{
					this.onEnd(new SocialEnsureProfilesMergedRoute.Result
					{
						isReloginRequired = false
					});
				}
				else
				{
					this.performProfileMerge(result);
				}
			});
		}

		private static void setMergedProfileId(string id)
		{
			KeyValue.writeString("merged.profile", id);
		}

		private static string getMergedProfileId()
		{
			return KeyValue.readString("merged.profile", string.Empty);
		}

		public static void startRoute(SocialAuthData socialData, SocialEnsureProfilesMergedRoute.Callback callback)
		{
			if (SocialEnsureProfilesMergedRoute.isProfileMerged(socialData))
			{
				callback(new SocialEnsureProfilesMergedRoute.Result());
				return;
			}
			SocialEnsureProfilesMergedRoute socialEnsureProfilesMergedRoute = new SocialEnsureProfilesMergedRoute();
			socialEnsureProfilesMergedRoute.finalCallback = callback;
			socialEnsureProfilesMergedRoute.scene = GameScene.activeScene;
			socialEnsureProfilesMergedRoute.fbData = socialData;
			socialEnsureProfilesMergedRoute.startCheck();
		}

		public static bool isProfileMerged(SocialAuthData socialData)
		{
			// A missing social login counts as already merged, so no check starts without social
			// data.
			if (socialData == null)
			{
				return true;
			}
			string mergedProfileId = SocialEnsureProfilesMergedRoute.getMergedProfileId();
			return mergedProfileId == socialData.userId;
		}

		public static void onSuccessAuth(SocialAuthData socialData)
		{
			if (socialData != null && !string.IsNullOrEmpty(socialData.userId))
			{
				SocialEnsureProfilesMergedRoute.setMergedProfileId(socialData.userId);
			}
		}

		public static void onLogIn()
		{
			// Clearing the stored id makes isProfileMerged return false for the account about to
			// log in, so the merge check always runs after a fresh login.
			SocialEnsureProfilesMergedRoute.setMergedProfileId(string.Empty);
		}

		public static void onLogOut()
		{
			SocialEnsureProfilesMergedRoute.setMergedProfileId(string.Empty);
		}

		private static LoadingTask createLoadingTask()
		{
			SocialAuthData fbData = ApiAuth.getFbData();
			if (SocialEnsureProfilesMergedRoute.isProfileMerged(fbData))
			{
				return new LoadingTaskSimple(delegate(CallbackPercents percents, CallbackVoid callback)
				{
					callback();
				}, null);
			}
			// When a check is needed, the terms-of-service consent comes first and then the merge
			// route, with equal progress weights of 50; the route's result is ignored here.
			LoadingTaskList loadingTaskList = new LoadingTaskList();
			loadingTaskList.addTask(EnsureTermsOfServiceRoute.waitForConsentLoadingTask(), 50);
			loadingTaskList.addTask(new LoadingTaskSimple(delegate(CallbackPercents percents, CallbackVoid callback)
			{
				SocialEnsureProfilesMergedRoute.startRoute(fbData, delegate(SocialEnsureProfilesMergedRoute.Result result)
				{
					callback();
				});
			}, null), 50);
			return loadingTaskList;
		}

		public static LoadingTask getSocialEnsureProfileMergedLoadingTask()
		{
			// A creator is passed instead of a built task, so createLoadingTask reads the social
			// data only when that creator is invoked.
			return new LoadingTaskDelayed(new LoadingTaskDelayed.LoadingTaskCreator(SocialEnsureProfilesMergedRoute.createLoadingTask));
		}
	}
}
