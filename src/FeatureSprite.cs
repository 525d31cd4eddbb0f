/*
 * Describes what a table sprite displays: a plain Sprite, or a DragonBones clip with an optional
 * Sprite alongside it. The constructor you call sets Type, and mode defaults to playing the clip
 * once.
 */
using DragonBones.Unity;
using UnityEngine;
public class FeatureSprite
{
	public readonly Sprite sprite;
	public readonly DragonBonesClip dragonBonesAnimation;
	public readonly Type type;
	public AnimationMode mode = AnimationMode.PlayClipOnce;

	public enum AnimationMode
	{
		PlayClipOnce = 1,
		PlayInfinite = 2,
		NoAnimation = 3
	}

	public enum Type
	{
		Sprite,
		DragonBonesAnimation
	}

	public FeatureSprite(Sprite sprite)
	{
		this.sprite = sprite;
		type = Type.Sprite;
	}

	public FeatureSprite(DragonBonesClip dragonBonesAnimation, Sprite sprite = null)
	{
		this.dragonBonesAnimation = dragonBonesAnimation;
		this.sprite = sprite;
		type = Type.DragonBonesAnimation;
	}
}
