/*
 * Holds a reward icon sprite reference for one farm level-up reward row.
 */
using UnityEngine;

public class FarmLevelUpReward : MonoBehaviour {
	public UI2DSprite rewardIcon;

	public void createRow() {

	}
}
