/*
 * Handles the two states of the Score tag. ShowScore spawns a spinning coin at the scoring cell
 * and flies it on a Bezier curve to the score position, growing it on the way; the score is added
 * only when the coin lands. FlyPlacedFruit drops a new fruit sprite from twelve cells above onto
 * its cell, then removes it and releases its table sprite. The curve's control point is picked at
 * random from eight points three cells away that keep a margin inside the score panel.
 */
using System.Collections.Generic;
using DragonBones.Unity;
using Sources.common.gameLevel.Animation;
using UnityEngine;

public class ScoreAnimation : BasicAnimationExtension
{
	private CoreShuffleMatch3Prefab assets;

	private const int COIN_Z_INDEX = 600;

	private const int INITIAL_COINS_WIDTH = 30;

	private const int INITIAL_COINS_HEIGHT = 32;

	private const int FINAL_COIN_WIDTH = 60;

	private const int FINAL_COIN_HEIGHT = 64;

	/// <summary>
	/// Recomputed on every ShowScore before launchCoin reads it.
	/// </summary>
	private Vector2 coinsFlyTargetPosition;

	public override void init()
	{
		assets = parent.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
	}

	private void showFruitFly(StateChange state)
	{
		Core_FruitPlacement.PlacementInfo placementInfo = state.argument as Core_FruitPlacement.PlacementInfo;
		// A missing or mistyped argument makes the call do nothing.
		if (placementInfo == null)
		{
			return;
		}
		float durationTime = state.durationTime;
		Fruit fruit = placementInfo.flyFruit;
		TableSprite tableSprite = parent.createFruit(fruit, state.point, DrawZone.ScoreZone);
		tableSprite.depth = 500;
		Vector2 cellPosition = parent.pointToPoint(state.point);
		Vector2 position = cellPosition;
		// For example, cell_size 80 starts the fruit 960 units above its cell.
		position.y += (float)(parent.cell_size * 12);
		tableSprite.node.setPosition(position);
		// The sprite is removed first, then the table sprite for the fruit's ID is released.
		tween.runAction(tableSprite.node, UTweenAction.MoveTo(durationTime, cellPosition).then(UTweenAction.RemoveFromParent().then(UTweenAction.CallFunc(delegate
		{
			parent.releaseTableSprite(fruit.ID);
		}))));
	}

	private void showScoreFly(StateChange state)
	{
		ScorePoint scorePoint = state.argument as ScorePoint;
		if (scorePoint == null)
		{
			return;
		}
		float durationTime = state.durationTime;
		int score = scorePoint.score;
		UIWidget scoreZone = parent.scoreZone;
		Vector2 scorePosition = parent.scorePos.transform.position;
		// The world score position is converted into the score zone's local space, where the coin
		// is drawn.
		coinsFlyTargetPosition = scoreZone.gameObject.transform.InverseTransformPoint(scorePosition);
		TableObject tableObject = createCoin(assets.coinsRotation);
		Vector2 startPosition = parent.pointToPoint(scorePoint.point);
		// Infinite mode loops the current clip, so the clip argument is not used on this path.
		playAnimation(tableObject.sprite, assets.coinsRotation, startPosition, 0f, true);
		UTweenable node = tableObject.node;
		launchCoin(startPosition, node, durationTime, score);
	}

	private void playAnimation(TableSprite sprite, DragonBonesClip clip, Vector2 posBegin, float rotation, bool infiniteMode, CallbackVoid callback = null)
	{
		sprite.transform.Rotate(new Vector3(0f, 0f, rotation));
		sprite.transform.localPosition = posBegin;
		UIDragonBones dragonBonesRenderer = sprite.getDragonBonesRenderer();
		FeatureSprite spriteName = sprite.spriteName;
		if (!(dragonBonesRenderer == null) && spriteName != null)
		{
			if (infiniteMode)
			{
				dragonBonesRenderer.playInfiniteCurrentClip();
			}
			else
			{
				dragonBonesRenderer.playClip(clip, 1, callback);
			}
		}
	}

	private Vector2 findCoinsDirectionPoint(Vector3 pos)
	{
		float offset = 3 * parent.cell_size;
		// Candidates run clockwise from top-left, so index 7 is the point directly to the left.
		List<Vector2> candidatePoints = new List<Vector2>
		{
			new Vector2(pos.x - offset, pos.y + offset),
			new Vector2(pos.x, pos.y + offset),
			new Vector2(pos.x + offset, pos.y + offset),
			new Vector2(pos.x + offset, pos.y),
			new Vector2(pos.x + offset, pos.y - offset),
			new Vector2(pos.x, pos.y - offset),
			new Vector2(pos.x - offset, pos.y - offset),
			new Vector2(pos.x - offset, pos.y)
		};
		UIPanel scorePanel = parent.scorePanel;
		Vector3[] worldCorners = scorePanel.worldCorners;
		// In NGUI, worldCorners 0 and 2 are the bottom-left and top-right corners; both are
		// converted to score zone space to match the candidates.
		Vector3 panelBottomLeft = parent.scoreZone.gameObject.transform.InverseTransformPoint(worldCorners[0]);
		Vector3 panelTopRight = parent.scoreZone.gameObject.transform.InverseTransformPoint(worldCorners[2]);
		List<Vector2> fittingPoints = new List<Vector2>();
		foreach (Vector2 item in candidatePoints)
		{
			// A point fits only if 150 units on each side horizontally and 128 units vertically
			// stay inside the panel.
			bool fitsInPanel = item.x - 150f > panelBottomLeft.x && item.x + 150f < panelTopRight.x && item.y - 128f > panelBottomLeft.y && item.y + 128f < panelTopRight.y;
			if (fitsInPanel)
			{
				fittingPoints.Add(item);
			}
		}
		// When no candidate fits, the left point is used.
		Vector2 result = candidatePoints[7];
		int count = fittingPoints.Count;
		if (count > 0)
		{
			// The integer Random.Range excludes its upper bound, so any index from 0 to count-1
			// can be picked.
			int index = Random.Range(0, count);
			result = fittingPoints[index];
		}
		return result;
	}

	private void launchBezierFly(Vector2 initialPosition, Vector2 targetPosition, UTweenable node, float scaleTo, float duration, CallbackVoid callback)
	{
		Vector2 directionPoint = findCoinsDirectionPoint(initialPosition);
		// Scaling and the Bezier move run in parallel over the same duration; the callback runs
		// only after the node is removed.
		tween.runAction(node, UTweenAction.ScaleTo(duration, scaleTo));
		tween.runAction(node, UTweenAction.MoveToBezier(duration, directionPoint, targetPosition).then(UTweenAction.RemoveFromParent().then(UTweenAction.CallFunc(callback))));
	}

	private void launchCoin(Vector2 initialPos, UTweenable node, float duration, int score)
	{
		// The target scale is 2; from scale 1, a 30x32 coin ends at 60x64, the FINAL constants.
		launchBezierFly(initialPos, coinsFlyTargetPosition, node, 2f, duration, delegate
		{
			parent.game_status.addScore(score);
		});
	}

	private TableObject createCoin(DragonBonesClip clip)
	{
		FeatureSprite spriteName = new FeatureSprite(clip, null);
		TableObject tableObject = parent.createTableObjectOptimised(spriteName, DrawZone.ScoreZone, COIN_Z_INDEX);
		// These literals equal INITIAL_COINS_WIDTH and INITIAL_COINS_HEIGHT.
		tableObject.sprite.width = Mathf.RoundToInt(30f);
		tableObject.sprite.height = Mathf.RoundToInt(32f);
		return tableObject;
	}

	private void onAction(StateChange change)
	{
		int newState = change.newState;
		if (newState == CoreStates.ShowScore)
		{
			showScoreFly(change);
		}
		else if (newState == CoreStates.FlyPlacedFruit)
		{
			showFruitFly(change);
		}
	}

	public override void registerStateListeners(StateRouter router)
	{
		router.registerNewStateListener(CoreShuffleMatch3.StateZone, CoreStateTags.Score, onAction);
	}
}
