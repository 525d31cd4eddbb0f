/*
 * On start, assigns a clip to a UIDragonBones component, plays it four times, then logs.
 */
using UnityEngine;
using DragonBones.Unity;
using DragonBones;

public class DragonBonesTest : MonoBehaviour {
	public Sprite sp;
	public UI2DSprite sp2;

	public UIDragonBones anim;
	public DragonBonesClip clip;

	void Start() {
		anim.clip = clip;
		anim.playCurrentClip(4, () => {
			UnityEngine.Debug.Log("Played 4 times");
		});
	}

	static CallbackVoid rt;
}
