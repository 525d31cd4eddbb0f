/*
 * Describes a board piece by color, type and line direction; equality and hashing use only those
 * three fields, so ID and delayedDetonation never affect comparisons. Static registries list the
 * types that count as conditional and the types that carry a color. The constructor reads the
 * conditional registry once, so types must be registered before fruits are built. The string
 * parsers fetch their mappings from FeatureManager on first use and cache the reference, falling
 * back to Special, Normal or None, and serializeText maps the values back to names.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Fruit : IEquatable<Fruit> {

	private static readonly List<int> colorFruitTypes = new List<int>();
	private static readonly List<int> typesOfConditionalFruits = new List<int>();


	public int ID;
	public int delayedDetonation;

	public int color;
	public int type;
	public int lineDirection;

	public bool isConditionalFruit;



	private Fruit()
	{
	}

	public Fruit(int id, int color, int type = FruitType.None, int lineDirection = FruitLineDirection.None) {
		this.ID = id;
		this.color = color;
		this.type = type;
		this.lineDirection = lineDirection;

		// The flag is only ever set, never cleared, and only at construction; registering a type
		// later leaves existing fruits unchanged.
		setConditionalType();
	}

	public static void registerConditionalType(int fruit_type) {
		Fruit.typesOfConditionalFruits.Add(fruit_type);
	}

	public static void registerColorFruitType(int fruit_type) {
		Fruit.colorFruitTypes.Add(fruit_type);
	}

	public Fruit clone() {
		// The private constructor skips setConditionalType, so isConditionalFruit is copied
		// exactly rather than recomputed.
		return new Fruit {
			ID = this.ID,
			delayedDetonation = this.delayedDetonation,
			color = this.color,
			type = this.type,
			lineDirection = this.lineDirection,
			isConditionalFruit = this.isConditionalFruit
		};
	}

	public void setConditionalType() {
		if (Fruit.typesOfConditionalFruits.Contains(this.type)) {
			this.isConditionalFruit = true;
		}
	}

	public override int GetHashCode() {
		// Example: color 2, type 3, direction 1 gives 200000 + 3000 + 1 = 203001; fruits that
		// compare equal always share a hash.
		return color * 100000 + type * 1000 + lineDirection;
	}

	public override bool Equals (System.Object obj)
	{
		return equals(this, obj as Fruit);
	}
	public bool Equals(Fruit obj) {
		return equals(this, obj);
	}
	public static bool equals(Fruit a, Fruit b) {
		// A null on either side gives false, so two nulls are not equal.
		if (a != null &&
			b != null &&
			a.color == b.color &&
			a.type == b.type &&
			a.lineDirection == b.lineDirection) {
			return true;
		}
		return false;
	}

	public static int getColor(Fruit fruit) {
		if (fruit != null && Fruit.hasColor(fruit)) {
			return fruit.color;
		}
		// Returns -1 for null, for the Special color, or for a type not registered as a color
		// type.
		return -1;
	}

	public static bool hasColor(Fruit fruit) {
		// This dereferences fruit without a null check; getColor guards before calling it.
		return fruit.color != FruitColor.Special && Fruit.colorFruitTypes.Contains(fruit.type);
	}

	private static StringToInt _color_map = null;
	private static StringToInt _fruit_type_map = null;
	private static StringToInt _fruit_lineDirection_map = null;

	public static int colorFromString(string value) {
		if (_color_map == null) {
			_color_map = FeatureManager.Instance.colorMapping;
		}

		if (_color_map.hasValue(value)) {
			return _color_map.getValue(value);
		}
		return FruitColor.Special;
	}

	public static int typeFromString(string value) {
		if (_fruit_type_map == null) {
			_fruit_type_map = FeatureManager.Instance.fruitTypeMapping;
		}

		if (_fruit_type_map.hasValue(value)) {
			return _fruit_type_map.getValue(value);
		}
		return FruitType.Normal;
	}

	public static int lineDirectionFromString(string value) {
		if (_fruit_lineDirection_map == null) {
			_fruit_lineDirection_map = FeatureManager.Instance.fruitLineDirectionMapping;
		}

		if (_fruit_lineDirection_map.hasValue(value)) {
			return _fruit_lineDirection_map.getValue(value);
		}
		return FruitLineDirection.None;
	}

	public static JSONArray serializeText(Fruit f) {
		var result = new JSONArray();
		// The array holds one to three names: the color, then the type unless Normal, then the
		// direction unless None.
		if (f.color == FruitColor.Special) {
			result.root.Add("Special");
		} else {
			result.root.Add(FeatureManager.Instance.colorMapping.invertValue(f.color));
		}
		if (f.type != FruitType.Normal) {
			result.root.Add(FeatureManager.Instance.fruitTypeMapping.invertValue(f.type));
		}
		if (f.lineDirection != FruitLineDirection.None) {
			result.root.Add(FeatureManager.Instance.fruitLineDirectionMapping.invertValue(f.lineDirection));
		}
		return result;
	}
}
