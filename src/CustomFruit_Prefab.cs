/*
 * Maps a fruit's color index to per-color assets held in serialized lists: sprites, create sounds,
 * detonate sounds and detonation animations. Sprites and animations fall back to the first entry
 * when the color is past the end of the list, while sounds return null in that case. Detonation
 * clips are wrapped with their own duration as the removal time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DragonBones.Unity;

public class CustomFruit_Prefab : MonoBehaviour
{
	[Serializable]
	public class FruitDef
	{
		public int color = 0;
		public Sprite texture = null;
	}
	
	public List<FruitDef> fruitSprites;
	public List<AudioClip> createSounds;
	public List<AudioClip> detonateSounds;
	public List<DragonBonesClip> detonationAnimations;
	
	public Sprite getFruitSprite(Fruit f) {
		int col = f.color;
		// Example: with three entries, color 2 returns entry 2, and color 5 falls through to entry
		// 0 below.
		if (fruitSprites != null && col < fruitSprites.Count) {
			return fruitSprites[col].texture;
		}
		if (fruitSprites != null && fruitSprites.Count > 0) {
			return fruitSprites[0].texture;
		}
		return null;
	}
	
	private AudioClip getSound(List<AudioClip> list, Fruit f) {
		int col = f.color;
		if (list != null && col < list.Count) {
			return list[col];
		}
		return null;
	}
	
	public AudioClip getCreateSound(Fruit f) {
		return getSound(createSounds, f);
	}
	
	public AudioClip getDetonateSound(Fruit f) {
		return getSound(detonateSounds, f);
	}
	
	/// <summary>
	/// Returns null when the clip fails the validity check, so getDetonationAnimation can return
	/// null even when the list is non-empty.
	/// </summary>
	DragonBonesClipWrap createClipWrap(DragonBonesClip clip) {
		DragonBonesClipWrap wrap = null;
		if (DragonBonesClip.isValid(clip)) {
			wrap = new DragonBonesClipWrap();
			wrap.clip = clip;
			wrap.timeAfterRemove = clip.getDuration();
		}
		return wrap;
	}
	
	public DragonBonesClipWrap getDetonationAnimation(Fruit f) {
		int col = f.color;
		if (detonationAnimations != null && col < detonationAnimations.Count) {
			return createClipWrap(detonationAnimations[col]);
		}
		if (detonationAnimations != null && detonationAnimations.Count > 0) {
			return createClipWrap(detonationAnimations[0]);
		}
		return null;
	}
}
