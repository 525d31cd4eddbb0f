/*
 * Animates a fruit moving to its swap target when swipe states arrive. onSwipe, registered for the
 * Swipe tag, sends forward and backward states to onStart. onStart removes the hint arrow, moves
 * the sprite to the target cell over 80% of the state duration and plays the in or out sound. Only
 * the sprite the swipe started from is raised, pulsed in scale and given a trail sprite, whose
 * offset and rotation depend on the table direction.
 */
using UnityEngine;
using Sources.common.gameLevel.Animation;

public class SwipeTask : BasicAnimationExtension
{
	/// <summary>
	/// Offset of the trail sprite from its cell, and whether it is turned 90 degrees.
	/// </summary>
	class SwipeAnimationInfo
	{
		public Vector2 swipeTweakVector;
		public bool shouldRotateSprite;
	}

	CoreShuffleMatch3Prefab sounds;
	FruitSprites fruitSprites;

	public SwipeTask() { }

	public override void init()
	{
		sounds = parent.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
		fruitSprites = parent.getExtensionPrefab<FruitSprites>("StandartCombinations");
	}

	void onStart(StateChange change, SwipeType type)
	{
		parent.removeHintArrow();

		// The move takes 80% of the state duration: 250 ms gives 200 ms.
		float duration = change.durationTime * 0.8f;
		TableSprite sprite = parent.getTableSprite(change.textureId);
		SwipeTaskArgument arg = change.argument as SwipeTaskArgument;
		// Without a swipe argument or a sprite, nothing is animated and no sound plays.
		if(arg == null || sprite == null) { return; }
		Point swipeToPoint = arg.swipeToPointPtr;
		bool isSwipeFrom = arg.isSwipeFrom;

		Point swipeFromPoint = change.point;

		performSwipeAnimation(swipeFromPoint, swipeToPoint, isSwipeFrom, sprite, duration);

		if (type == SwipeType.Forward)
		{
			SoundManager.playEffect(sounds.Sound_SwipeIn);
		}
		else
		{
			SoundManager.playEffect(sounds.Sound_SwipeOut);
		}
	}

	void performSwipeAnimation(Point pointFrom, Point pointTo, bool isSwipeFrom, TableSprite tableSprite, float duration)
	{
		UTweenAction shift = UTweenAction.MoveTo(duration, parent.pointToPoint(pointTo));

		if (isSwipeFrom)
		{
			// Depth is raised by 2 for the move and restored by the move tween's callback.
			int previousDepth = tableSprite.depth;
			tableSprite.depth += 2;
			shift._callback = () =>
			{
				tableSprite.depth = previousDepth;
			};

			// Scales up to 1.25 over the first half of the move and back to 1 over the second
			// half.
			tween.runAction(tableSprite.node, UTweenAction.ScaleTo(duration * 0.5f, new Vector2(1.25f, 1.25f)).then(UTweenAction.ScaleTo(duration * 0.5f, new Vector2(1, 1))));

			SwipeAnimationInfo swipeAnimationInfo = inferSwipeAnimationInfo(pointFrom, pointTo);

			showSwipe(fruitSprites.swipeSprite, pointFrom, swipeAnimationInfo, duration);
		}

		// Running position tweens on the node are stopped before the new move starts.
		tween.stopAllActionsByField(tableSprite.node, UTweenAction.Field.Position);
		tween.runAction(tableSprite.node, shift);

	}

	SwipeAnimationInfo inferSwipeAnimationInfo(Point pointFrom, Point pointTo)
	{
		SwipeAnimationInfo swipeAnimationInfo = new SwipeAnimationInfo
		{
			swipeTweakVector = new Vector2(pointTo.x - pointFrom.x, pointTo.y - pointFrom.y),
			shouldRotateSprite = pointFrom.x == pointTo.x
		};

		TableDirection direction = parent.algorithm.table.direction;
		if (direction == TableDirection.BottomToTop)
		{
			// Bottom-to-top tables flip the y component.
			swipeAnimationInfo.swipeTweakVector = new Vector2(pointTo.x - pointFrom.x, pointFrom.y - pointTo.y);
		}

		else if (direction == TableDirection.RightToLeft)
		{
			// Horizontal table directions swap the axes, so the rotation choice flips; e.g.
			// RightToLeft from (1,2) to (1,3) gives (1,0).
			swipeAnimationInfo.swipeTweakVector = new Vector2(pointTo.y - pointFrom.y, pointTo.x - pointFrom.x);
			swipeAnimationInfo.shouldRotateSprite = !swipeAnimationInfo.shouldRotateSprite;
		}
		else if (direction == TableDirection.LeftToRight)
		{
			swipeAnimationInfo.swipeTweakVector = new Vector2(pointFrom.y - pointTo.y, pointFrom.x - pointTo.x);
			swipeAnimationInfo.shouldRotateSprite = !swipeAnimationInfo.shouldRotateSprite;
		}
			
		// Half a cell puts the trail between the two cells: cell_size 80 and (1,0) give (40,0).
		swipeAnimationInfo.swipeTweakVector *= parent.cell_size * 0.5f;

		return swipeAnimationInfo;
	}

	void showSwipe(Sprite swipeSprite, Point p, SwipeAnimationInfo swipeAnimationInfo, float moveDuration)
	{
		Vector2 arrivePoint = parent.pointToPoint(p);
		TableSprite tableSprite = createTableSpriteFromSprite(swipeSprite, 300);
		if(swipeAnimationInfo.shouldRotateSprite)
		{
			// Turned 90 degrees about z for the rotated case.
			tableSprite.transform.Rotate(new Vector3(0, 0, 90));
		}
		parent.placeParticle(arrivePoint + swipeAnimationInfo.swipeTweakVector, tableSprite);
		tableSprite.depth++;
		tableSprite.node.setAlphaWidget(1);
		// The trail stays fully visible for 75% of the move, fades out over the last 25%, then is
		// removed.
		tween.runAction(tableSprite.node, UTweenAction.DelayTime(moveDuration * 0.75f).then(UTweenAction.FadeToWidget(moveDuration * 0.25f, 0).then(UTweenAction.RemoveFromParent())), 0);
	}

	TableSprite createTableSpriteFromSprite(Sprite sprite, int zindex)
	{
		TableSprite res = parent.createSpriteOptimised(new FeatureSprite(sprite), DrawZone.FruitZone, zindex);
		// Sized to exactly one cell, rounded to whole units.
		res.width = Mathf.RoundToInt((float)parent.cell_size);
		res.height = Mathf.RoundToInt((float)parent.cell_size);
		return res;
	}

	void onSwipe(StateChange change)
	{
		// States other than SwipeForward and SwipeBackward are ignored.
		int state = change.newState;

		if (state == CoreStates.SwipeForward)
		{
			onStart(change, SwipeType.Forward);
		}
		else if (state == CoreStates.SwipeBackward)
		{
			onStart(change, SwipeType.Backward);
		}
	}

	public override void registerStateListeners(StateRouter router)
	{
		router.registerNewStateListener(CoreShuffleMatch3.StateZone, CoreStateTags.Swipe, onSwipe);
	}
}
