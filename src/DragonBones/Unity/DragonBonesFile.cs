/*
 * A Unity component that keeps a serialized DragonBones asset, an armature id and a sprite
 * dictionary, and builds runtime objects from them on demand. Each built value is cached in a
 * NonSerialized field, so Unity does not save it and it is rebuilt on first access after loading.
 * armatureData reads through dragonBonesData, and getAnimationsIds reads through armatureData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MireRa.DeveloperTools.CustomDictionaries;
using DragonBones.Unity.Parsers;
using DragonBones;

namespace DragonBones.Unity {
	public class DragonBonesFile : MonoBehaviour {
		public const string ASSET_LABEL = "DragonBonesFile";

		[SerializeField]
		[HideInInspector]
		public DragonBonesDataUnity dragonBonesUnity;

		[SerializeField]
		public string armatureId;

		[NonSerialized]
		DragonBonesData privateDragonBonesData;

		public DragonBonesData dragonBonesData {
			get {
				if (privateDragonBonesData == null) {
					try {
						// If the read throws, the exception is logged and the cache stays null, so
						// the next access tries the read again.
						privateDragonBonesData = dragonBonesUnity.readDragonBonesData();
					} catch (System.Exception exception) {
						Debug.LogException(exception);
					}
				}

				return privateDragonBonesData;
			}
		}

		[NonSerialized]
		ArmatureData privateDragonBonesArmature;

		public ArmatureData armatureData {
			get {
				if (privateDragonBonesArmature == null) {
					var dbData = dragonBonesData;

					if (dbData != null && armatureId != null) {
						if (dbData.armatures.ContainsKey(armatureId)) {
							privateDragonBonesArmature = dbData.armatures[armatureId];
						} else {
							// Nothing is cached when the id is missing, so every later access
							// repeats the lookup and the warning.
							Debug.LogWarning("Armature missing " + armatureId);
						}
					}
				}

				return privateDragonBonesArmature;
			}
		}

		public List<string> getAnimationsIds() {
			var armature = armatureData;
			if (armature != null) {
				return armature.animationNames;
			} else {
				return new List<string>();
			}
		}

		[SerializeField]
		public PrefabDictionarySprite sprites = new PrefabDictionarySprite();

		[NonSerialized]
		Texture2D privateTexture;

		public Texture2D texture {
			get {
				if (privateTexture == null) {
					if (sprites.dictionary.Count > 0) {
						// The first non-null sprite in enumeration order supplies the texture; if
						// there is none, null is returned and the search runs again on the next
						// access.
						foreach (var sprite in sprites.dictionary.Values) {
							if (sprite != null) {
								privateTexture = sprite.texture;
								break;
							}
						}
					}
				}

				return privateTexture;
			}
		}
	}
}
