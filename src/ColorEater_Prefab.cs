/*
 * Holds the color eater's idle, eat and dizzy clips and eat sound.
 */
using DragonBones.Unity;
using UnityEngine;

public class ColorEater_Prefab : Layers_Prefab
{
	public DragonBonesClip animationIdle;

	public DragonBonesClip animationEat;

	public DragonBonesClip animationDizzy;

	public AudioClip soundEat;
}
