/*
 * Layer prefab holding the sound played when a created fruit starts flying; the sound is skipped
 * when null.
 */
using UnityEngine;
using DragonBones.Unity;

public class FruitCreatorPrefab : Layers_Prefab
{
	public AudioClip soundFruitCreate;
}
