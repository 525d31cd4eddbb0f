/*
 * Makes a list of ButtonCheckbox act as a radio group. Awake numbers them by index, unchecks them
 * and listens for clicks, and a click checks that box, unchecks the old one and raises
 * signalOnChanged.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class CheckboxGroup : MonoBehaviour {
	public List<ButtonCheckbox> checkboxes;

	private int _selected = -1;

	public SignalVoid signalOnChanged = new SignalVoid();	

	public int checkedButton {
		get {
			return _selected;
		}
		set {
			if (_selected != value) {
				if (_selected >= 0) {
					checkboxes[_selected].isChecked = false;
				}
				checkboxes[value].isChecked = true;
			    _selected = value;
			}
		}
	}

	void onClick(int id) {
		checkedButton = id;
		signalOnChanged.Invoke();
	}

	void Awake() {
		for(int i = 0; i < checkboxes.Count; ++i) {
			checkboxes[i].idInGroup = i;
			if (i != _selected) {
				checkboxes[i].isChecked = false;
			}
			checkboxes[i].signalOnClick.AddListener(onClick);
		}
		// _selected is still -1 here, so the first checkbox starts checked; the list must hold at
		// least one entry.
		if (_selected <= 0) {
			checkedButton = 0;
		}
	}
}
