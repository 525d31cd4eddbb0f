/*
 * Bonus level info popup that counts down to the bonus collection's end time and, when play is
 * pressed, closes with the caller's play signal set as the close signal.
 */
using Sources.Economics.Sales.UI;
using Sources.GameEvents.BonusCollection;
using UnityEngine;

public class BonusLevelInfoPopUp : PopUp {
	[Header("BonusLevelInfoPopUp config")]
	public GGButton playButton;
	public BackwardTimer backwardTimer;
	
	public class Params {
		public readonly SignalVoid onPlayClickAction=new SignalVoid();
	}

	private Params _params;
	
	void init(Params args) {
		_params=args;
		backwardTimer.startTimer(BonusCollectionManager.Instance.getEndTime());
		playButton.signalOnClick.AddListener(onPlayClick);
	}

	void onPlayClick() {
		// Swapping in the params' signal before hideInitiated makes listeners on onPlayClickAction
		// get whatever the base popup raises on close.
		signalOnClose=_params.onPlayClickAction;
		hideInitiated();
	}
	
	public static void createPopUp(GameScene parent,Params args,Callback<BonusLevelInfoPopUp> callback=null) {
		openPopUp<BonusLevelInfoPopUp>(parent, "BonusLevelInfoPopUp",(popup)=>{
			// init runs before the caller's callback, so the timer and button are set up by the
			// time the caller sees the popup.
			popup.init(args);
			if(callback!=null) {
				callback(popup);
			}
		});
	}
}
