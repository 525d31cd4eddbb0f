/*
 * On the shine state, fires a beam of light from the board's beam anchor toward a cell. The beam
 * is rotated to face the cell, loops its clip while moving there, is removed on arrival, and is
 * replaced by a one-shot detonation clip. Each beam also plays a sound and subtracts one move.
 * Assets come from the shared CoreShuffleMatch3 prefab loaded in init.
 */
using System;
using DragonBones.Unity;
using Sources.common.gameLevel.Animation;
using UnityEngine;

public class EndLevelAnimation : BasicAnimationExtension
{
	private CoreShuffleMatch3Prefab assets;

	private const int BEAM_Z_INDEX = 600;

	private const int BEAM_SIZE = 175;

	private const float REAL_BEAM_SIZE = 227.49998f;

	public override void init()
	{
		assets = parent.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
	}

	private void onStart(StateChange change)
	{
		float durationTime = change.durationTime;
		UIWidget scoreZone = parent.scoreZone;
		// The BasicAnimation component is found two parents above the score zone, and its beamsPos
		// gives the world start.
		BasicAnimation component = scoreZone.parent.parent.GetComponent<BasicAnimation>();
		Vector2 beamsPosition = component.beamsPos.transform.position;
		// The start is converted into the score zone's local space, where the beam sprite is
		// drawn.
		Vector2 posBegin = scoreZone.gameObject.transform.InverseTransformPoint(beamsPosition);
		Vector2 posEnd = parent.pointToPoint(change.point);
		Vector2 direction = posEnd - posBegin;
		// Atan2 returns radians, and Rotate needs degrees. For example, a direction of (0, 100)
		// gives π/2, which becomes a rotation of 90.
		float angle = Mathf.Atan2(direction.y, direction.x);
		float rotation = (float)((double)angle * (180.0 / Math.PI));
		// The start is pushed REAL_BEAM_SIZE along the direction. For example, an angle of 0 adds
		// 227.49998 to x and 0 to y.
		float y = (float)(Math.Sin(angle) * REAL_BEAM_SIZE);
		float x = (float)(Math.Cos(angle) * REAL_BEAM_SIZE);
		posBegin.x += x;
		posBegin.y += y;
		TableObject tableObject = createBeam(assets.beamOfLight);
		playAnimation(tableObject.sprite, assets.beamOfLight, posBegin, rotation, true);
		launchBeam(tableObject.node, durationTime, posEnd);
		SoundManager.playEffectOnce(assets.beamCreated, 150);
		// One move is subtracted for each beam launched.
		parent.game_status.subtractMoves(1);
	}

	private void playAnimation(TableSprite sprite, DragonBonesClip clip, Vector2 posBegin, float rotation, bool infiniteMode, CallbackVoid callback = null)
	{
		// Rotate adds to the sprite's current rotation rather than setting it.
		sprite.transform.Rotate(new Vector3(0f, 0f, rotation));
		sprite.transform.localPosition = posBegin;
		UIDragonBones dragonBonesRenderer = sprite.getDragonBonesRenderer();
		FeatureSprite spriteName = sprite.spriteName;
		// If the renderer or sprite name is missing, the sprite is still positioned but nothing
		// plays.
		if (!(dragonBonesRenderer == null) && spriteName != null)
		{
			if (infiniteMode)
			{
				// Infinite mode loops the sprite's current clip and ignores both clip and
				// callback.
				dragonBonesRenderer.playInfiniteCurrentClip();
			}
			else
			{
				dragonBonesRenderer.playClip(clip, 1, callback);
			}
		}
	}

	private void launchBeam(UTweenable node, float duration, Vector2 posEnd)
	{
		// The order is fixed: move, remove the beam, then show the flash at the end point.
		tween.runAction(node, UTweenAction.MoveTo(duration, posEnd).then(UTweenAction.RemoveFromParent()).then(UTweenAction.CallFunc(delegate
		{
			showBeamsFlash(posEnd);
		})));
	}

	private void showBeamsFlash(Vector2 posEnd)
	{
		TableObject beam = createBeam(assets.beamOfLightDetonation);
		// The flash plays once, and its callback removes it.
		playAnimation(beam.sprite, assets.beamOfLightDetonation, posEnd, 0f, false, delegate
		{
			tween.runAction(beam.node, UTweenAction.RemoveFromParent());
		});
	}

	private TableObject createBeam(DragonBonesClip clip)
	{
		FeatureSprite spriteName = new FeatureSprite(clip, null);
		TableObject tableObject = parent.createTableObjectOptimised(spriteName, DrawZone.ScoreZone, BEAM_Z_INDEX);
		// Both sides use BEAM_SIZE, 175, whatever the clip.
		tableObject.sprite.width = Mathf.RoundToInt(175f);
		tableObject.sprite.height = Mathf.RoundToInt(175f);
		return tableObject;
	}

	private void onAction(StateChange change)
	{
		int newState = change.newState;
		if (newState == CoreStates.ShowShine)
		{
			onStart(change);
		}
	}

	public override void registerStateListeners(StateRouter router)
	{
		router.registerNewStateListener(CoreShuffleMatch3.StateZone, CoreStateTags.Shine, onAction);
	}
}
