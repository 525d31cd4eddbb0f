/*
 * Animates a board shuffle. Each ShufflePoint change moves one fruit sprite to the table centre,
 * holds it there, then moves it to its new cell, all within about 1 s. ShuffleInfo shows a title
 * over the centre that fades out after a second. The centre and the normalising distance are
 * cached on first use, and move times scale with distance from the centre.
 */
using Sources.common.gameLevel.Animation;
using UnityEngine;

public class ShuffleAnimation : BasicAnimationExtension
{
	private CoreShuffleMatch3Prefab assets;

	private Vector2 center;

	/// <summary>
	/// A value of -1 means the cache is not computed yet. The first shuffle stores the centre and
	/// its distance to (0,0).
	/// </summary>
	private float max_distance = -1f;

	private const float __duration = 1f;

	public override void init()
	{
		assets = parent.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
	}

	private void onPointShuffle(StateChange state)
	{
		if (max_distance <= 0f)
		{
			center = parent.getTableCenterPoint();
			max_distance = getPointDistance(center, new Point(0, 0));
		}
		Vector2 centerPosition = parent.pointToPoint(center);
		ShuffleReplacement shuffleReplacement = state.argument as ShuffleReplacement;
		TableSprite tableSprite = parent.getTableSprite(state.textureId);
		if (!(tableSprite == null) && shuffleReplacement != null)
		{
			// The time to the centre depends on the old cell, and the time out depends on the new
			// cell.
			float toCenterDuration = getPointDuration(shuffleReplacement.oldPoint);
			float fromCenterDuration = getPointDuration(shuffleReplacement.newPoint);
			// The hold fills the rest of the second. For example, an old cell at full distance
			// takes 0.5 and a new cell at half distance takes 0.25, leaving a 0.25 s hold.
			float duration = 1f - toCenterDuration - fromCenterDuration;
			UTweenAction action = UTweenAction.MoveTo(toCenterDuration, centerPosition).then(UTweenAction.DelayTime(duration)).then(UTweenAction.MoveTo(fromCenterDuration, parent.pointToPoint(shuffleReplacement.newPoint)));
			tween.stopAllActionsByField(tableSprite.node, UTweenAction.Field.Position);
			tween.runAction(tableSprite.node, action);
			SoundManager.playEffectOnce(assets.Sound_Shuffle, 500);
		}
	}

	private float getPointDistance(Vector2 a, Vector2 b)
	{
		return Vector2.Distance(a, b);
	}

	private float getPointDuration(Point p)
	{
		float pointDistance = getPointDistance(p, center);
		float relativeDistance = pointDistance / max_distance;
		// The result is half the relative distance, so a cell as far as (0,0) takes 0.5 s.
		return relativeDistance * 1f / 2f;
	}

	private void showShuffleLabel()
	{
		FeatureSprite spriteName = new FeatureSprite(assets.ShuffleTitle);
		TableSprite tableSprite = parent.createSpriteOptimised(spriteName, DrawZone.FruitZone, 650);
		UI2DSprite spriteRenderer = tableSprite.getSpriteRenderer();
		spriteRenderer.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		// The width is four cells, and the height keeps the sprite's aspect ratio. For example,
		// cell 80 gives width 320, and a 400x100 sprite gives height 80.
		tableSprite.width = parent.cell_size * 4;
		Sprite sprite2D = spriteRenderer.sprite2D;
		tableSprite.height = Mathf.RoundToInt((float)tableSprite.width / sprite2D.rect.width * sprite2D.rect.height);
		tableSprite.node.setPosition(parent.pointToPoint(parent.getTableCenterPoint()));
		// The title shows for 1 s, fades over 0.2 s, and is then removed.
		tween.runAction(tableSprite.node, UTweenAction.DelayTime(1f).then(UTweenAction.FadeToWidget(0.2f, 0f).then(UTweenAction.RemoveFromParent())));
	}

	private void onAction(StateChange change)
	{
		int newState = change.newState;
		if (newState == CoreStates.ShufflePoint)
		{
			onPointShuffle(change);
		}
		else if (newState == CoreStates.ShuffleInfo)
		{
			showShuffleLabel();
		}
	}

	public override void registerStateListeners(StateRouter router)
	{
		router.registerNewStateListener(CoreShuffleMatch3.StateZone, CoreStateTags.Shuffle, onAction);
	}
}
