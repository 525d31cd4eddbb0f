/*
 * Animates a fruit falling through a chain of segments on the MoveFruitDown state. onStart takes
 * the fruit's existing sprite, or creates one at the start point for a new fruit. It then cancels
 * that sprite's position tweens and any earlier fall chain, and joins one eased move per segment
 * into a single sequence. Segments that enter or leave a portal add shrink or grow steps, and a
 * straight final segment ends with a small bounce. Each segment plays the fall hit sound as it
 * lands.
 */
using System.Collections.Generic;
using Sources.common.gameLevel.Animation;
using UnityEngine;

public class FallDownAnimation : BasicAnimationExtension
{
	private const float MOVE_BACK = -0.05f;

	/// <summary>
	/// This tag marks fall sequences so that a new fall can cancel the previous one.
	/// </summary>
	private const int MoveDownTag = 3399;

	private CoreShuffleMatch3Prefab sounds;

	public override void init()
	{
		sounds = parent.getExtensionPrefab<CoreShuffleMatch3Prefab>("CoreShuffleMatch3");
	}

	private void onStart(FallDownMovement info)
	{
		TableSprite tableSprite = null;
		// A null newFruit means an existing fruit moves; otherwise a new sprite is created at
		// startPoint.
		tableSprite = ((info.newFruit == null) ? parent.getTableSprite(info.moveFruit.ID) : parent.createFruit(info.newFruit, info.startPoint, DrawZone.Default));
		if (!(tableSprite == null))
		{
			tween.stopAllActionsByField(tableSprite.node, UTweenAction.Field.Position);
			tween.stopAllActionsByTag(tableSprite.node, MoveDownTag);
			UTweenAction fallAction = null;
			for (int i = 0; i < info.segments.Count; i++)
			{
				// Only the final segment may bounce.
				bool isLastTasks = i + 1 == info.segments.Count;
				UTweenAction segmentAction = planSegmentAnimation(i, info, tableSprite, isLastTasks);
				fallAction = ((fallAction != null) ? fallAction.then(segmentAction) : segmentAction);
			}
			tween.runAction(tableSprite.node, fallAction);
		}
	}

	private UTweenAction planSegmentAnimation(int i, FallDownMovement info, TableSprite fruit_texture, bool isLastTasks)
	{
		bool goes_into_portal = false;
		bool comes_from_portal = false;
		// portalSegment holds indices of segments that end in a portal, so the segment after one
		// of them comes out of a portal.
		if (info.portalSegment.Contains(i))
		{
			goes_into_portal = true;
		}
		if (info.portalSegment.Contains(i - 1))
		{
			comes_from_portal = true;
		}
		// Segment timing is in milliseconds; for example, 300 ms becomes 0.3 s.
		float duration = info.segmentsTiming[i].duration * 0.001f;
		List<Point> points = info.segments[i];
		Vector2 end_point = points[points.Count - 1];
		if (goes_into_portal)
		{
			// The target is lowered by 0.5 in board coordinates before conversion, so the fruit
			// moves past the cell into the portal.
			end_point.y -= 0.5f;
		}
		Vector2 end_position = parent.pointToPoint(end_point);
		UTweenAction action = UTweenAction.Ease(Easing.EaseIn2, UTweenAction.MoveTo(duration, end_position));
		if (comes_from_portal || info._smoothly_appearing)
		{
			// The re-entry point is the segment's second point raised by 0.5, so such segments
			// need at least two points.
			Vector2 after_portal_point = info.segments[i][1];
			after_portal_point.y += 0.5f;
			// This instant step runs first: it stops position and scale tweens, snaps the sprite
			// to the re-entry point, and grows it from zero to fruits_scale in 0.1 s while the
			// move runs.
			action = UTweenAction.CallFunc(delegate
			{
				tween.stopAllActionsByField(fruit_texture.node, UTweenAction.Field.Position);
				tween.stopAllActionsByField(fruit_texture.node, UTweenAction.Field.Scale);
				fruit_texture.node.setPosition(parent.pointToPoint(after_portal_point));
				fruit_texture.node.setScale(Vector2.zero);
				tween.runAction(fruit_texture.node, UTweenAction.ScaleTo(0.1f, parent.fruits_scale));
			}).then(action);
		}
		if (goes_into_portal)
		{
			// The shrink starts 0.1 s before the segment ends, so it finishes on arrival. For
			// example, 0.3 s waits 0.2 s; durations under 0.1 s start it at once.
			float shrink_delay = duration - 0.1f;
			if (shrink_delay < 0f)
			{
				shrink_delay = 0f;
			}
			// When a segment both leaves and enters a portal, this wraps the grow step, so the
			// shrink is scheduled first.
			action = UTweenAction.CallFunc(delegate
			{
				tween.delayTime(shrink_delay, delegate
				{
					tween.stopAllActionsByField(fruit_texture.node, UTweenAction.Field.Scale);
					tween.runAction(fruit_texture.node, UTweenAction.ScaleTo(0.1f, 0f));
				});
			}).then(action);
		}
		UTweenAction fall_hit_sound = UTweenAction.CallFunc(delegate
		{
			SoundManager.playEffectOnce(sounds.Sound_FallHit, 200);
		});
		UTweenAction segment_action = null;
		// A last segment that is diagonal gets no bounce.
		if (isLastTasks && !info.lastDiagonal)
		{
			float cell_size = parent.cell_size;
			float segment_length = points.Count;
			// The bounce grows with segment length. For example, 4 points give -0.2, which is
			// rotated to the table direction and scaled by cell_size; with cell_size 100 that is
			// 20 units.
			Vector2 bounce_offset = parent.direction_rotateAnchorPoint(new Vector2(0f, MOVE_BACK * segment_length));
			// The bounce goes out in 0.09 s and settles back in another 0.09 s.
			UTweenAction bounce_back = UTweenAction.Ease(Easing.EaseOut2, UTweenAction.MoveTo(0.09f, new Vector2(end_position.x + bounce_offset.x * cell_size, end_position.y + bounce_offset.y * cell_size)));
			UTweenAction settle_back = UTweenAction.Ease(Easing.EaseIn2, UTweenAction.MoveTo(0.09f, end_position));
			segment_action = action.then(fall_hit_sound).then(bounce_back)
				.then(settle_back);
		}
		else
		{
			segment_action = action.then(fall_hit_sound);
		}
		// Only the outer sequence carries the tag that stopAllActionsByTag looks for.
		segment_action.tag = MoveDownTag;
		return segment_action;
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
