using System.Collections.Generic;
using Sources.common.gameLevel.Animation;
using UnityEngine;

public class FallDownAnimation : BasicAnimationExtension
{
	private const float MOVE_BACK = -0.05f;

	private const int MoveDownTag = 3399;

	private CoreShuffleMatch3Prefab sounds;

	public override void init()
	{
		sounds = parent.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
	}

	private void onStart(FallDownMovement info)
	{
		TableSprite tableSprite = null;
		tableSprite = ((info.newFruit == null) ? parent.getTableSprite(info.moveFruit.ID) : parent.createFruit(info.newFruit, info.startPoint, DrawZone.Default));
		if (!(tableSprite == null))
		{
			tween.stopAllActionsByField(tableSprite.node, UTweenAction.Field.Position);
			tween.stopAllActionsByTag(tableSprite.node, MoveDownTag);
			UTweenAction uTweenAction = null;
			for (int i = 0; i < info.segments.Count; i++)
			{
				bool isLastTasks = i + 1 == info.segments.Count;
				UTweenAction uTweenAction2 = planSegmentAnimation(i, info, tableSprite, isLastTasks);
				uTweenAction = ((uTweenAction != null) ? uTweenAction.then(uTweenAction2) : uTweenAction2);
			}
			tween.runAction(tableSprite.node, uTweenAction);
		}
	}

	private UTweenAction planSegmentAnimation(int i, FallDownMovement info, TableSprite fruit_texture, bool isLastTasks)
	{
		bool flag = false;
		bool flag2 = false;
		if (info.portalSegment.Contains(i))
		{
			flag = true;
		}
		if (info.portalSegment.Contains(i - 1))
		{
			flag2 = true;
		}
		float num = info.segmentsTiming[i].duration * 0.001f;
		List<Point> list = info.segments[i];
		Vector2 vector = list[list.Count - 1];
		if (flag)
		{
			vector.y -= 0.5f;
		}
		Vector2 vector2 = parent.pointToPoint(vector);
		UTweenAction action = UTweenAction.Ease(Easing.EaseIn2, UTweenAction.MoveTo(num, vector2));
		if (flag2 || info._smoothly_appearing)
		{
			Vector2 after_portal_point = info.segments[i][1];
			after_portal_point.y += 0.5f;
			action = UTweenAction.CallFunc(delegate
			{
				tween.stopAllActionsByField(fruit_texture.node, UTweenAction.Field.Position);
				tween.stopAllActionsByField(fruit_texture.node, UTweenAction.Field.Scale);
				fruit_texture.node.setPosition(parent.pointToPoint(after_portal_point));
				fruit_texture.node.setScale(Vector2.zero);
				tween.runAction(fruit_texture.node, UTweenAction.ScaleTo(0.1f, parent.fruits_scale));
			}).then(action);
		}
		if (flag)
		{
			float num2 = num - 0.1f;
			if (num2 < 0f)
			{
				num2 = 0f;
			}
			action = UTweenAction.CallFunc(delegate
			{
				tween.delayTime(num2, delegate
				{
					tween.stopAllActionsByField(fruit_texture.node, UTweenAction.Field.Scale);
					tween.runAction(fruit_texture.node, UTweenAction.ScaleTo(0.1f, 0f));
				});
			}).then(action);
		}
		UTweenAction uTweenAction = UTweenAction.CallFunc(delegate
		{
			SoundManager.playEffectOnce(sounds.Sound_FallHit, 200);
		});
		UTweenAction uTweenAction2 = null;
		if (isLastTasks && !info.lastDiagonal)
		{
			float cell_size = parent.cell_size;
			float num3 = list.Count;
			Vector2 vector3 = parent.direction_rotateAnchorPoint(new Vector2(0f, MOVE_BACK * num3));
			UTweenAction action2 = UTweenAction.Ease(Easing.EaseOut2, UTweenAction.MoveTo(0.09f, new Vector2(vector2.x + vector3.x * cell_size, vector2.y + vector3.y * cell_size)));
			UTweenAction action3 = UTweenAction.Ease(Easing.EaseIn2, UTweenAction.MoveTo(0.09f, vector2));
			uTweenAction2 = action.then(uTweenAction).then(action2)
				.then(action3);
		}
		else
		{
			uTweenAction2 = action.then(uTweenAction);
		}
		UTweenAction uTweenAction3 = uTweenAction2;
		uTweenAction3.tag = MoveDownTag;
		return uTweenAction3;
	}

	private void onAction(StateChange change)
	{
		int newState = change.newState;
		if (newState == CoreStates.MoveFruitDown)
		{
			onStart(change.argument as FallDownMovement);
		}
	}

	public override void registerStateListeners(StateRouter router)
	{
		router.registerNewStateListener(CoreShuffleMatch3.StateZone, CoreStateTags.FallingSystem, onAction);
	}
}
