/*
 * Timer fruit prefab data: the count label prefab, outline colours by fruit colour (white when
 * missing), and tick and lose sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimerFruit_Prefab : CustomFruit_Prefab {

	public GameObject prefabLabel;

	public List<Color> timerOutlineColors;

	//sounds
	public AudioClip soundTimerTick;
	public AudioClip soundTimerLose;

	public Color getTimerOutlineColor(Fruit fruit) {
		if (fruit.color < timerOutlineColors.Count) {
			return timerOutlineColors[fruit.color];
		}
		return Color.white;
	}
}
