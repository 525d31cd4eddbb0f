/*
 * Terms of service popup with two states managed by a StateLayout: the terms view and a reconsider
 * view. Accept closes the popup, reject switches to the reconsider view, and reconsider returns to
 * the terms view, so of these buttons only accept dismisses it. Two link buttons open the terms
 * and privacy pages through IsPackageInstalled.openUrl.
 */
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.TermsOfServicePopUp
{
    public class TermsOfServicePopUp : PopUp
    {
        [Header("Buttons")]
        public GGButton buttonAccept;
        public GGButton buttonReject;
        public GGButton buttonReconsider;
        public GGButton linkTermsOfService;
        public GGButton linkPrivacyPolicy;

        public CandyLabel labelTermsOfService;
        public CandyLabel labelPrivacyPolicy;

        public StateLayout stateLayout;

        /// <summary>
        /// This must run once after the popup opens, because it adds the listeners and resets the
        /// view to Terms; createPopUp calls it before the optional caller callback.
        /// </summary>
        private void init()
        {
            title = Translation._("Terms of Service");

            linkTermsOfService.signalOnClick.AddListener(onTermsOfServiceClick);
            linkPrivacyPolicy.signalOnClick.AddListener(onPrivacyPolicyClick);

            buttonAccept.signalOnClick.AddListener(onAccept);
            buttonReconsider.signalOnClick.AddListener(onReconsider);
            buttonReject.signalOnClick.AddListener(onReject);

            labelTermsOfService.text = createLink(Translation._("Terms of Service"));
            labelPrivacyPolicy.text = createLink(Translation._("Privacy Policy"));

            stateLayout.setState(Mode.Terms);
        }

        /// <summary>
        /// Wraps the text in [u]...[/u] tags so the label shows it as underlined link text.
        /// </summary>
        private string createLink(string text)
        {
            return "[u]" + text + "[/u]";
        }

        private void onAccept()
        {
            hideInitiated();
        }

        private void onReject()
        {
            stateLayout.setState(Mode.Reconsider);
        }

        private void onReconsider()
        {
            stateLayout.setState(Mode.Terms);
        }

        private void onPrivacyPolicyClick()
        {
            IsPackageInstalled.openUrl("https://gamestudio.example/privacy-policy/");
        }

        private void onTermsOfServiceClick()
        {
            IsPackageInstalled.openUrl("https://gamestudio.example/terms-of-use/");
        }

        /// <summary>
        /// These values are the states the StateLayout switches between.
        /// </summary>
        [StateLayoutEnum]
        public enum Mode
        {
            Terms,
            Reconsider
        }

        public static void createPopUp(GameScene parent, Callback<TermsOfServicePopUp> callback = null)
        {
            openPopUp<TermsOfServicePopUp>(parent, "TermsOfServicePopUp",
                delegate(TermsOfServicePopUp popup)
                {
                    popup.init();

                    if (callback != null)
                    {
                        callback(popup);
                    }
                });
        }
    }
}
