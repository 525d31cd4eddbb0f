/*
 * Layer prefab that adds an optional flight clip; when the clip is invalid, the static layer
 * texture flies instead.
 */
using UnityEngine;
using DragonBones.Unity;

public class FlyingLayer_Prefab : Layers_Prefab
{
	public DragonBonesClip flyAnimation;
}
