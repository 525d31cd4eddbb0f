/*
 * Shows two player profiles side by side and lets the player choose one. createPopUp opens the
 * prefab and calls init, which fills both viewers from the MergeProfileResult. A load click on
 * either viewer is passed on through signalOnLoadClick with the chosen MergeProfileDiff, and then
 * the pop-up hides.
 */
using UnityEngine.Events;
using UnityEngine;
using Sources.Platform.Social;

namespace Sources.PopUps.MergeProfilesPopUp
{
    public class MergeProfilesPopUp : PopUp
    {
        private MergeProfileResult mergeOptions;

        public MergeProfileInfoViewer currentPlayer;
        public MergeProfileInfoViewer previousPlayer;

        /// <summary>
        /// Raised once per load click, before hide(). Listeners can be attached in the createPopUp
        /// callback, which runs after init.
        /// </summary>
        public Signal<MergeProfileDiff> signalOnLoadClick = new Signal<MergeProfileDiff>();


        private void init(MergeProfileResult args)
        {
            title = Translation._("Attention");

            mergeOptions = args;
            
            currentPlayer.init(mergeOptions.currentPlayer);
            previousPlayer.init(mergeOptions.previousPlayer);
            
            // Both viewers share one handler, so a listener can tell which profile was picked only
            // from the diff argument.
            currentPlayer.signalOnLoadClick.AddListener(onLoadClick);
            previousPlayer.signalOnLoadClick.AddListener(onLoadClick);
        }

        private void onLoadClick(MergeProfileDiff chosen)
        {
            signalOnLoadClick.Invoke(chosen);
            hide();
        }

        public static void createPopUp(GameScene parent, MergeProfileResult args, Callback<MergeProfilesPopUp> callback = null)
        {
            openPopUp<MergeProfilesPopUp>(parent, "MergeProfilesPopUp", delegate(MergeProfilesPopUp popup)
            {
                popup.init(args);

                callback?.Invoke(popup);
            });
        }
	}
}
