/*
 * Gates on stored terms consent: any non-empty value under TERMS_KEY counts as consent. startRoute
 * calls back at once, or opens the terms popup and stores the current time when that popup closes.
 * One loading task starts this route without waiting; the other waits for signalOnTermsApproved
 * when consent is missing.
 */
using System;
using System.Globalization;

namespace Sources.PopUps.TermsOfServicePopUp
{
	public static class EnsureTermsOfServiceRoute
	{
		private const string TERMS_KEY = "terms.privacy.consent";

		private static readonly SignalVoid signalOnTermsApproved = new SignalVoid();

		public static bool hasConsent()
		{
			string current_version = KeyValue.readString(TERMS_KEY, string.Empty);
            return !string.IsNullOrEmpty(current_version);
		}

		private static void saveConsent()
		{
			DateTime now = DateTime.Now;
			KeyValue.writeString(TERMS_KEY, now.ToString(CultureInfo.InvariantCulture));
			signalOnTermsApproved.Invoke();
		}

		private static void askConsent(CallbackVoid callback)
		{
			TermsOfServicePopUp.createPopUp(GameScene.activeScene, popup => {
				popup.signalOnClose.AddListener(() => {
					// Consent is saved and signalled before the caller's callback, so waiting
					// loading tasks resume too.
					saveConsent();
					callback();
				});
			});
		}
		
		public static void startRoute(CallbackVoid callback)
		{
			if (hasConsent())
				callback();
			else
				askConsent(callback);
		}
		
		public static LoadingTask showConsentLoadingTask()
		{
			return new LoadingTaskSimple(delegate(CallbackPercents percents, CallbackVoid callback) {
				startRoute(delegate() {});
				callback();
			}, null);
		}
		
		public static LoadingTask waitForConsentLoadingTask()
		{
			return new LoadingTaskSimple(delegate(CallbackPercents percents, CallbackVoid callback) {
				if (hasConsent()) {
					callback();
				}
				else {
					// Declared before assignment so the lambda can remove itself, making the
					// callback run once even if consent is saved again.
					UnityEngine.Events.UnityAction listener = null;
					listener = () => {
						signalOnTermsApproved.RemoveListener(listener);
						callback();
					};
					signalOnTermsApproved.AddListener(listener);
				}
			}, null);
		}
	}
}
