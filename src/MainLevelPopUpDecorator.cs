/*
 * Leaves the level pop-up unchanged; initPopUp does nothing here.
 */
using UnityEngine;
using Sources.PopUps.LevelPopUp;

public class MainLevelPopUpDecorator : ILevelPopUpDecorator {
	public MainLevelPopUpDecorator() {
	}

	public void initPopUp(LevelPopUp popUp) {
	}
}
