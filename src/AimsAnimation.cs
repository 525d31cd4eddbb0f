/*
 * Routes aim state changes to the parent's aim panel. Show and hide pass the task's slot to the
 * panel. A collected task flies its icon from the board cell to that slot, and the task quantity
 * changes only when the flight ends.
 */
using UnityEngine;

public class AimsAnimation : BasicAnimationExtension
{
	private void showAim(AimsTaskInfo info)
	{
		parent.aimPanel.showAim(info.slotId, info.aimPart);
	}

	private void hideAim(AimsTaskInfo info)
	{
		parent.aimPanel.hideAim(info.slotId);
	}

	private void aimTaskCollected(StateChange state, AimTaskCollected aim)
	{
		float durationTime = state.durationTime;
		// The end point is the slot's world position converted into the score zone's local space,
		// because the flying sprite is drawn in the score zone.
		Sprite icon = GlobalIconStorage.Instance.aimFlyIcons.getIcon(aim.task.getIconName());
		Vector2 start_position = parent.pointToPoint(state.point);
		Vector3 worldPosition = parent.aimPanel.getAimPosition(aim.task.slotId);
		Vector3 vector = parent.scoreZone.transform.InverseTransformPoint(worldPosition);
		flyToScorePanel(durationTime, icon, start_position, new Vector2(vector.x, vector.y), delegate
		{
			// The quantity changes here, inside the completion callback, so the counter updates
			// only after the icon arrives.
			parent.game_status.changeTaskQuantity(aim.task.partId, aim.diff, true);
		});
	}

	private void flyToScorePanel(float time, Sprite texture, Vector2 start_position, Vector2 end_position, CallbackVoid callback)
	{
		FeatureSprite featureSprite = new FeatureSprite(texture);
		TableSprite tableSprite = parent.createSpriteOptimised(featureSprite, DrawZone.ScoreZone, 650);
		tableSprite.width = parent.fruit_width;
		tableSprite.height = parent.fruit_width;
		tableSprite.node.setPosition(start_position);
		float num = time;
		// Both actions run on the same node at once. With time 1 s, the move lasts the full
		// second; after 0.8 s the sprite shrinks to zero over the last 0.2 s, then the callback
		// fires and the sprite is removed.
		tween.runAction(tableSprite.node, UTweenAction.MoveTo(num, end_position));
		tween.runAction(tableSprite.node, UTweenAction.DelayTime(num * 0.8f).then(UTweenAction.ScaleTo(num * (1f - 0.8f), 0f)).then(UTweenAction.CallFunc(callback))
			.then(UTweenAction.RemoveFromParent()));
	}

	private void onAction(StateChange change)
	{
		int newState = change.newState;
		if (newState == CoreStates.AimShow)
		{
			// The `as` cast yields null when the argument is of another type.
			showAim(change.argument as AimsTaskInfo);
		}
		else if (newState == CoreStates.AimHide)
		{
			hideAim(change.argument as AimsTaskInfo);
		}
		else if (newState == CoreStates.AimCollect)
		{
			aimTaskCollected(change, change.argument as AimTaskCollected);
		}
	}

	public override void registerStateListeners(StateRouter router)
	{
		router.registerNewStateListener(CoreShuffleMatch3.StateZone, CoreStateTags.Aims, onAction);
	}
}
