/*
 * Opens the event pop-up with a countdown to the end of the grow-up event and a play button.
 * createPopUp runs init before it hands the pop-up to the caller. A play click raises
 * signalOnPlayClick and then hides the pop-up.
 */
using Sources.Economics.GrowUpEvent;
using Sources.Economics.Sales.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.PopUps.AnimalEventPopUp
{
	public class AnimalEventPopUp : PopUp
	{
		public BackwardTimer backwardTimer;

		public CandyButton playButton;

		public SignalVoid signalOnPlayClick = new SignalVoid();

		private void init()
		{
			this.title = Translation._("Orchid Flower");
			this.backwardTimer.startTimer(GrowUpEventManager.Instance.growUpEventEnd);
			this.playButton.signalOnClick.AddListener(new UnityAction(this.onPlayClick));
		}

		private void onPlayClick()
		{
			// Clicks are ignored once hideStarted is set, so a second tap during hiding doesn't
			// raise the signal again.
			if (this.hideStarted)
			{
				return;
			}
			this.signalOnPlayClick.Invoke();
			this.hide();
		}

		public static void createPopUp(GameScene parent, PopUp.Callback<AnimalEventPopUp> callback)
		{
			PopUp.openPopUp<AnimalEventPopUp>(parent, "AnimalEventPopUp", delegate(AnimalEventPopUp popup)
			{
				// The setup runs before the callback, so the caller gets a pop-up whose timer and
				// button are already wired.
				popup.init();
				callback(popup);
			});
		}
	}
}
