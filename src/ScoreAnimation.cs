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

	private Vector2 coinsFlyTargetPosition;

	public override void init()
	{
		assets = parent.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
	}

	private void showFruitFly(StateChange state)
	{
		Core_FruitPlacement.PlacementInfo placementInfo = state.argument as Core_FruitPlacement.PlacementInfo;
		if (placementInfo == null)
		{
			return;
		}
		float durationTime = state.durationTime;
		Fruit fruit = placementInfo.flyFruit;
		TableSprite tableSprite = parent.createFruit(fruit, state.point, DrawZone.ScoreZone);
		tableSprite.depth = 500;
		Vector2 vector = parent.pointToPoint(state.point);
		Vector2 position = vector;
		position.y += (float)(parent.cell_size * 12);
		tableSprite.node.setPosition(position);
		tween.runAction(tableSprite.node, UTweenAction.MoveTo(durationTime, vector).then(UTweenAction.RemoveFromParent().then(UTweenAction.CallFunc(delegate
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
		Vector2 vector = parent.scorePos.transform.position;
		coinsFlyTargetPosition = scoreZone.gameObject.transform.InverseTransformPoint(vector);
		TableObject tableObject = createCoin(assets.coinsRotation);
		Vector2 vector2 = parent.pointToPoint(scorePoint.point);
		playAnimation(tableObject.sprite, assets.coinsRotation, vector2, 0f, true);
		UTweenable node = tableObject.node;
		launchCoin(vector2, node, durationTime, score);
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
		float num = 3 * parent.cell_size;
		List<Vector2> list = new List<Vector2>
		{
			new Vector2(pos.x - num, pos.y + num),
			new Vector2(pos.x, pos.y + num),
			new Vector2(pos.x + num, pos.y + num),
			new Vector2(pos.x + num, pos.y),
			new Vector2(pos.x + num, pos.y - num),
			new Vector2(pos.x, pos.y - num),
			new Vector2(pos.x - num, pos.y - num),
			new Vector2(pos.x - num, pos.y)
		};
		UIPanel scorePanel = parent.scorePanel;
		Vector3[] worldCorners = scorePanel.worldCorners;
		Vector3 vector = parent.scoreZone.gameObject.transform.InverseTransformPoint(worldCorners[0]);
		Vector3 vector2 = parent.scoreZone.gameObject.transform.InverseTransformPoint(worldCorners[2]);
		List<Vector2> list2 = new List<Vector2>();
		foreach (Vector2 item in list)
		{
			bool flag = item.x - 150f > vector.x && item.x + 150f < vector2.x && item.y - 128f > vector.y && item.y + 128f < vector2.y;
			if (flag)
			{
				list2.Add(item);
			}
		}
		Vector2 result = list[7];
		int count = list2.Count;
		if (count > 0)
		{
			int index = Random.Range(0, count);
			result = list2[index];
		}
		return result;
	}

	private void launchBezierFly(Vector2 initialPosition, Vector2 targetPosition, UTweenable node, float scaleTo, float duration, CallbackVoid callback)
	{
		Vector2 vector = findCoinsDirectionPoint(initialPosition);
		tween.runAction(node, UTweenAction.ScaleTo(duration, scaleTo));
		tween.runAction(node, UTweenAction.MoveToBezier(duration, vector, targetPosition).then(UTweenAction.RemoveFromParent().then(UTweenAction.CallFunc(callback))));
	}

	private void launchCoin(Vector2 initialPos, UTweenable node, float duration, int score)
	{
		launchBezierFly(initialPos, coinsFlyTargetPosition, node, 2f, duration, delegate
		{
			parent.game_status.addScore(score);
		});
	}

	private TableObject createCoin(DragonBonesClip clip)
	{
		FeatureSprite spriteName = new FeatureSprite(clip, null);
		TableObject tableObject = parent.createTableObjectOptimised(spriteName, DrawZone.ScoreZone, COIN_Z_INDEX);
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
