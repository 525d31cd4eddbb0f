/*
 * Registers the standard fruit vocabulary. init allocates a new state zone with one detonation
 * tag, the detonation and animation states, and ids for colours, special types and line
 * directions. The name maps expose these ids to level data and aims, and read them at call time,
 * so they are valid only after init. The level readers fill the ShuffleMatch3Core level info with
 * allowed colours and predefined fruits. The static helpers describe how Super, Bomb and Line
 * fruits are created.
 */
using System.Collections.Generic;

public class StandartCombinations : Feature {
	public const string FeatureName = "StandartCombinations";
	
	/// <summary>
	/// Both are set by init; before that they are null and 0.
	/// </summary>
	public static StateId stateId = null;
	public static int StateZone = 0;

	public static List<int> allowedColors = new List<int>();

	public StandartCombinations() {
	}

	public override void init() {
		// This local shadows the static field and is copied into it on the next line.
		var stateId = StateId.create();
		StandartCombinations.stateId = stateId;
		StateZone = stateId.zone;
		DefaultFruitStates.Tag_Detonate = stateId.createTag();

		// Every state below shares the one detonate tag.
		var detone_tag = DefaultFruitStates.Tag_Detonate;
		DefaultFruitStates.DetonateNormal = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateLine = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateBomb1 = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateBomb2 = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateSuperCenter = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateSuperReplace = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateFromSuperRay = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateFromSuperRadiance = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateFromSuperPulse = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateFromSuperDisappear = stateId.createState(detone_tag);
		DefaultFruitStates.DetonateXFour = stateId.createState(detone_tag);

		DefaultFruitStates.BoosterAnimation = stateId.createState(detone_tag);
		DefaultFruitStates.LineBoosterAnimation = stateId.createState(detone_tag);

		DefaultFruitStates.PlaceBonusFruit = stateId.createState(detone_tag);

		// Colour ids come from FruitColor.getDefaultId in this order; the static fields hold 0
		// until this runs.
		StandartFruitColor.Green = FruitColor.getDefaultId();
		StandartFruitColor.Yellow = FruitColor.getDefaultId();
		StandartFruitColor.Violet = FruitColor.getDefaultId();
		StandartFruitColor.Orange = FruitColor.getDefaultId();
		StandartFruitColor.Red = FruitColor.getDefaultId();
		StandartFruitColor.Blue = FruitColor.getDefaultId();
		StandartFruitColor.Pink = FruitColor.getDefaultId();

		StandartFruitType.Line = FruitType.getId();

		StandartFruitType.Super = FruitType.getId();
		StandartFruitType.Bomb = FruitType.getId();
		StandartFruitType.XFour = FruitType.getId();

		StandartFruitLineDirection.Vertical = FruitLineDirection.getId();
		StandartFruitLineDirection.Horizontal = FruitLineDirection.getId();
		StandartFruitLineDirection.Both = FruitLineDirection.getId();

		// Super is not registered as a colour-bearing type, in line with
		// createSuperFruitNewFruitInfo giving it colour 0.
		Fruit.registerColorFruitType(StandartFruitType.Normal);
		Fruit.registerColorFruitType(StandartFruitType.Bomb);
		Fruit.registerColorFruitType(StandartFruitType.Line);
		Fruit.registerColorFruitType(StandartFruitType.XFour);
	}

	/// <summary>
	/// A new dictionary is built on each call from the current static values, so calling before
	/// init maps every colour name to 0.
	/// </summary>
	public override Dictionary<string, int> getColorsMap() {
		return new Dictionary<string, int>() {
			{ "Green", StandartFruitColor.Green },
			{ "Yellow", StandartFruitColor.Yellow },
			{ "Violet", StandartFruitColor.Violet },
			{ "Orange", StandartFruitColor.Orange },
			{ "Red", StandartFruitColor.Red },
			{ "Blue", StandartFruitColor.Blue },
			{ "Pink", StandartFruitColor.Pink },
		};
	}

	/// <summary>
	/// Aim task tags reuse the colour ids under the same names.
	/// </summary>
	public override Dictionary<string, int> getAimTaskTagsMap() {
		return new Dictionary<string, int>() {
			{ "Green", StandartFruitColor.Green },
			{ "Yellow", StandartFruitColor.Yellow },
			{ "Violet", StandartFruitColor.Violet },
			{ "Orange", StandartFruitColor.Orange },
			{ "Red", StandartFruitColor.Red },
			{ "Blue", StandartFruitColor.Blue },
			{ "Pink", StandartFruitColor.Pink },
		};
	}

	/// <summary>
	/// Normal is a constant 1; the other types hold whatever init assigned.
	/// </summary>
	public override Dictionary<string, int> getFruitTypeMap() {
		return new Dictionary<string, int>() {
			{ "Normal", StandartFruitType.Normal },
			{ "Line", StandartFruitType.Line },
			{ "Super", StandartFruitType.Super },
			{ "Bomb", StandartFruitType.Bomb },
			{ "XFour", StandartFruitType.XFour },
		};
	}

	public override Dictionary<string, int> getFruitLineDirectionMap() {
		return new Dictionary<string, int>() {
			{ "Vertical", StandartFruitLineDirection.Vertical },
			{ "Horizontal", StandartFruitLineDirection.Horizontal },
			{ "Both", StandartFruitLineDirection.Both },
		};
	}

	public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level) {
		var result = new List<AlgorithmExtension>();
		result.Add(new DefaultSwipeCombos());
		return result;
	}

	/// <summary>
	/// Each colour name in the level's "fruits" array is converted by Fruit.colorFromString and
	/// added to the core level info's allowed colours.
	/// </summary>
	void readAllowedFruits(LevelInfo self, JSONObject level_info) {
		var fruits = JSONArray.readString(level_info.getArray("fruits"));
		var info = self.getExtensionInfo<ShuffleMatch3Core_LevelInfo>(ShuffleMatch3Core_LevelInfo.ID);
		foreach (var f in fruits) {
			info.fruitColors.Add(Fruit.colorFromString(f));
		}
	}

	/// <summary>
	/// Each entry has the form [[x, y], [colour, type?, direction?]]. For example,
	/// [[2,3],["Red","Line","Vertical"]] places a Red vertical Line at (2,3). Type defaults to
	/// Normal, and a later entry for the same point overwrites an earlier one.
	/// </summary>
	void readPredefinedFruits(LevelInfo self, JSONObject level_info) {
		if (level_info.hasKey("predefinedFruits")) {
			var predefinedFruits = level_info.getArray("predefinedFruits");
			var info = self.getExtensionInfo<ShuffleMatch3Core_LevelInfo>(ShuffleMatch3Core_LevelInfo.ID);
			for(int i = 0; i < predefinedFruits.Count; i++) {
				var item = predefinedFruits.getArray(i);
				var ppps = item.getArray(0);
				var fff = item.getArray(1);
				var p = new Point(ppps.getInt(0), ppps.getInt(1));
				var f = new Fruit(self.getNextTextureId(), Fruit.colorFromString(fff.getString(0)), StandartFruitType.Normal, 0);
				if (fff.Count > 1) {
					f.type = Fruit.typeFromString(fff.getString(1));
				}
				if (fff.Count > 2) {
					f.lineDirection = Fruit.lineDirectionFromString(fff.getString(2));
				}

				info.fruits[p] = f;
			}
		}
	}

	public override List<LevelReader> getLevelReaders() {
		// Both readers are registered in this order: allowed colours, then predefined fruits.
		List<LevelReader> result = new List<LevelReader>();

		result.Add(new LevelReader(readAllowedFruits));
		result.Add(new LevelReader(readPredefinedFruits));

		return result;
	}

	/// <summary>
	/// Super uses colour 0 rather than the colour of the fruit it replaces.
	/// </summary>
	public static NewFruitTypeInfo createSuperFruitNewFruitInfo() {
		NewFruitTypeInfo info = new NewFruitTypeInfo();
		info.useOriginalFruitColor = false;
		info.color = 0;
		info.type = StandartFruitType.Super;
		return info;
	}

	/// <summary>
	/// Bomb keeps the original fruit's colour; its line direction is left unset.
	/// </summary>
	public static NewFruitTypeInfo createBombNewFruitInfo() {
		NewFruitTypeInfo info = new NewFruitTypeInfo();
		info.useOriginalFruitColor = true;
		info.type = StandartFruitType.Bomb;
		return info;
	}

	/// <summary>
	/// The direction is random: Random.value of 0.5 or more gives Vertical, anything below gives
	/// Horizontal.
	/// </summary>
	public static NewFruitTypeInfo createLineNewFruitInfo() {
		int direction = StandartFruitLineDirection.Horizontal;
		if (UnityEngine.Random.value >= 0.5f) {
			direction = StandartFruitLineDirection.Vertical;
		}
		NewFruitTypeInfo info = new NewFruitTypeInfo();
		info.useOriginalFruitColor = true;
		info.type = StandartFruitType.Line;
		info.lineDirection = direction;
		return info;
	}
}
