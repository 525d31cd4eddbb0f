/*
 * Registers the FindUnder feature. On init it allocates a conditional fruit type id, looks up the
 * FindUnder task and reserves a level-info extension slot. Its level reader copies the on_start
 * count from the level JSON's "findUnder" object into that slot. The algorithm extension is
 * attached only to levels that have info in that slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class FindUnderFeature : Feature
{
	public static AimInfo task = null;
	public static int LevelInfoId;
	public static int fruitType;
	
	/// <summary>
	/// This must run before the reader and getAlgorithmExtensions, because both use the static ids
	/// it assigns.
	/// </summary>
	public override void init() {
		fruitType = FruitType.getId();
		Fruit.registerConditionalType(fruitType);
		task = FeatureManager.Instance.getTaskTypeByName("FindUnder");
		LevelInfoId = LevelInfo.getExtensionID();
	}

	void readLevelInfo(LevelInfo self, JSONObject level_info) {
		var findUnderInfo = level_info.getObject("findUnder");
		if (findUnderInfo != null) {
			int on_start = findUnderInfo.getInt("on_start");
			var ext = self.getExtensionInfo<FindUnder_LevelInfo>(LevelInfoId);
			ext.hasFeature = true;
			ext.on_start = on_start;
		}
	}
	
	public override Dictionary<string,int> getFruitTypeMap() {
		Dictionary<string,int> result = new Dictionary<string,int>();
		result.Add("FindUnder", fruitType);
		return result;
	}
	
	public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level) {
		// Returns null, not an empty list, when the level has no info under LevelInfoId.
		if (level.hasExtensionInfo(LevelInfoId)) {
			List<AlgorithmExtension> result = new List<AlgorithmExtension>();
			result.Add(new FindUnder_AlgorithmExtension());
			return result;
		}
		return null;
	}
	
	public override List<LevelReader> getLevelReaders() {
		var list = new List<LevelReader>();
		list.Add(readLevelInfo);
		return list;
	}
}
