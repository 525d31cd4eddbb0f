/*
 * Plain data describing the next farm level: its id, crystal reward and icons of unlocked items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sources.Builder.FarmLevel {
	public class FarmLevelNextLevelInfo {
		public int nextLevelId;
		public int rewardCrystals;
		public List<FarmLevelUnlockedItem> unlockedItems = new List<FarmLevelUnlockedItem>();
	}

	public class FarmLevelUnlockedItem {
		public Sprite icon;
	}
}
