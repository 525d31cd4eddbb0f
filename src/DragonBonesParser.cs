/*
 * Turns DragonBones JSON text into DragonBonesData: MiniJSON builds a dictionary tree, which is
 * passed to one of two shared parser instances. A byte array selects the binary parser and
 * anything else selects the object parser, so the JSON path always uses the object parser.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;
using DragonBones;
using DragonBones.Unity;
using DragonBones.Unity.Parsers;

public static class DragonBonesParser {

	/// <summary>
	/// Load a DragonBones Data from a json string.
	/// </summary>
	/// <returns>The DragonBones Data.</returns>
	/// <param name="dragonBonesJSON">The json data.</param>
	public static DragonBones.DragonBonesData loadDragonBonesDataFromJSON(string dragonBonesJSON, float scale = 0.01f) {
		// The cast throws when the JSON root is not an object.
		var data = (Dictionary<string, object>)Json.Deserialize(dragonBonesJSON);

		var dragonBonesData = parseDragonBonesData(data, scale);

		return dragonBonesData;
	}

	private static DragonBones.DragonBonesData parseDragonBonesData(object rawData, float scale = 1) {
		ObjectDataParser parser = (rawData is byte[]) ? binaryParser : dataParser;

		var data = parser.ParseDragonBonesData(rawData, scale);

		return data;
	}

	private static readonly BinaryDataParser binaryParser = new BinaryDataParser();
	private static readonly ObjectDataParser dataParser = new ObjectDataParser();
}
