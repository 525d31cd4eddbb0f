/*
 * Leaves the lose pop-up unchanged and answers every close click with true.
 */
using Sources.PopUps.LoseLevelPopUp;
using UnityEngine;

public class MainLevelLosePopUpDecorator : ILoseLevelPopUpDecorator {

	public MainLevelLosePopUpDecorator() {
	}

	public void initLoseLevelPopUp(LoseLevelPopUp popUp) {
	}

	public bool onCloseClick(LoseLevelPopUp popUp) {
		return true;
	}
}
