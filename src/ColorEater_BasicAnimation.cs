/*
 * Plays the color eater's DragonBones clips in response to its four state tags. Idle, eat and
 * dizzy look up the piece's existing layer texture in its fruit cell and switch its clip. Jump
 * instead creates a separate texture in the score zone and moves it to the target cell. Clips and
 * the eat sound come from the prefab cast in init, so init must run before any handler.
 */
using Sources.common.gameLevel.Animation;
using UnityEngine;

public class ColorEater_BasicAnimation : Layers_BasicAnimationExtension
{
	private readonly ColorEaterFeature.ColorEaterConfig colorEaterConfig;

	private ColorEater_Prefab colorEaterPrefab;

	public ColorEater_BasicAnimation(ColorEaterFeature.ColorEaterConfig colorEaterConfig)
		: base(colorEaterConfig)
	{
		this.colorEaterConfig = colorEaterConfig;
	}

	public override void init()
	{
		base.init();
		colorEaterPrefab = prefab as ColorEater_Prefab;
	}

	private void performIdling(StateChange change)
	{
		Point point = change.point;
		FruitCell fruitCell = parent.getFruitCell(point);
		int layerId = colorEaterConfig.layerInfo.layerId;
		// Cells that hold no texture for this layer are skipped silently.
		if (!fruitCell.layerTextures.ContainsKey(layerId))
		{
			return;
		}
		LayerTexture layerTexture = fruitCell.layerTextures[layerId];
		if (!(layerTexture == null) && !(layerTexture.texture == null))
		{
			DragonBones.Unity.UIDragonBones dragonBonesRenderer = layerTexture.texture.getDragonBonesRenderer();
			if (!(dragonBonesRenderer == null))
			{
				// Idle plays once, with no follow-up callback.
				dragonBonesRenderer.playClip(colorEaterPrefab.animationIdle, 1, null);
			}
		}
	}

	private void performEating(StateChange change)
	{
		Point point = change.point;
		FruitCell fruitCell = parent.getFruitCell(point);
		int layerId = colorEaterConfig.layerInfo.layerId;
		if (!fruitCell.layerTextures.ContainsKey(layerId))
		{
			return;
		}
		LayerTexture layerTexture = fruitCell.layerTextures[layerId];
		if (!(layerTexture == null) && !(layerTexture.texture == null))
		{
			DragonBones.Unity.UIDragonBones dragonBonesRenderer = layerTexture.texture.getDragonBonesRenderer();
			if (!(dragonBonesRenderer == null))
			{
				// Eat plays once. Its callback then loops the idle clip, so the piece returns to
				// idling after each bite.
				dragonBonesRenderer.playClip(colorEaterPrefab.animationEat, 1, () =>
				{
					dragonBonesRenderer.playInifiniteClip(colorEaterPrefab.animationIdle);
				});
				SoundManager.playEffectOnce(colorEaterPrefab.soundEat, 100);
			}
		}
	}

	private void performJumping(StateChange change)
	{
		// This is a direct cast, so a different argument type throws InvalidCastException instead
		// of being skipped.
		MovingLayer_Task movingLayer_Task = (MovingLayer_Task)change.argument;
		// The jump uses a new texture at the source cell, drawn in the score zone at depth 600,
		// separate from the cell's own layer texture.
		LayerTexture layerTexture = createLayerTextureForPlacing(movingLayer_Task.from, 1, DrawZone.ScoreZone, 600, false);
		parent.placeTextureOnTable(layerTexture.texture, movingLayer_Task.from);
		jump(change.durationTime, layerTexture.texture, movingLayer_Task.to);
	}

	private void jump(float duration, TableSprite texture, Point targetPoint)
	{
		// Tweens still running on the node are cleared before the new move starts.
		tween.stopAllActions(texture.node);
		DragonBones.Unity.UIDragonBones dragonBonesRenderer = texture.getDragonBonesRenderer();
		if (dragonBonesRenderer != null)
		{
			dragonBonesRenderer.playInifiniteClip(colorEaterPrefab.animationIdle);
		}
		Vector2 vector = parent.pointToPoint(targetPoint);
		// The texture is removed on arrival, so it does not stay at the target cell.
		tween.runAction(texture.node, UTweenAction.MoveTo(duration, vector).then(UTweenAction.RemoveFromParent()));
	}

	private void performDizzining(StateChange change)
	{
		Point point = change.point;
		FruitCell fruitCell = parent.getFruitCell(point);
		Layers_DetonationInfo layers_DetonationInfo = (Layers_DetonationInfo)change.argument;
		// Unlike idle and eat, the layer id comes from the detonation info rather than from the
		// config.
		int layerId = layers_DetonationInfo.layerId;
		if (!fruitCell.layerTextures.ContainsKey(layerId))
		{
			return;
		}
		LayerTexture layerTexture = fruitCell.layerTextures[layerId];
		if (!(layerTexture.texture == null))
		{
			DragonBones.Unity.UIDragonBones dragonBonesRenderer = layerTexture.texture.getDragonBonesRenderer();
			if (!(dragonBonesRenderer == null))
			{
				// Dizzy loops until another clip replaces it.
				dragonBonesRenderer.playInifiniteClip(colorEaterPrefab.animationDizzy);
			}
		}
	}

	public override void registerStateListeners(StateRouter router)
	{
		// Base listeners are registered first. The four tags read here are zero until
		// ColorEaterFeature.init has filled them.
		base.registerStateListeners(router);
		router.registerNewStateListener(colorEaterConfig.StateZone, colorEaterConfig._idle_state_tag, performIdling);
		router.registerNewStateListener(colorEaterConfig.StateZone, colorEaterConfig._eat_state_tag, performEating);
		router.registerNewStateListener(colorEaterConfig.StateZone, colorEaterConfig._jump_state_tag, performJumping);
		router.registerNewStateListener(colorEaterConfig.StateZone, colorEaterConfig._dizzy_state_tag, performDizzining);
	}
}
