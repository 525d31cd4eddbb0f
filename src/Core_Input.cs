/*
 * Turns taps into selections, swipes and booster uses. The first valid tap selects a cell, and a
 * second valid tap on an orthogonal neighbour swipes the two; any other second tap clears the
 * selection. When a single-point booster is armed, taps apply the booster instead.
 */
using System;

public class Core_Input
{
	public delegate void HookPointPtr(PointPtr point);

	public void init(ShuffleMatch3Core newCore)
	{
		this.algorithm = newCore.algorithm;
		this.core = newCore;
	}

	public void setClickPoint(PointPtr point)
	{
		this.click_point = point;
		this.algorithm.animation.setClickPoint(point);

		// Optional hook, called after the animation layer has been told.
		if (this.hook_setClickPoint != null) {
			this.hook_setClickPoint(point);
		}
	}

	public void setUserInput(ShuffleMatch3Input input)
	{
		this.user_input = input;
		this.user_input.init(this.algorithm.animation);
		this.user_input.setGameManager(this.core);
	}

	public bool canClickOnPoint(Point t_p)
	{
		Cell cell = this.algorithm.table.getCell(t_p);
		if (cell != null) {
			// With a booster armed, the booster's own rule decides instead of swipeability.
			if (this.core.boosters.shouldApplySinglePointBooster) {
				return this.core.boosters.canApplyBooster(cell);
			}

			return Cell.canSwipeCell(cell);
		}

		return false;
	}

	public void disableSwipe()
	{
		this.user_input.disableSwipe();
	}

	public void enableSwipe()
	{
		this.user_input.enableSwipe();
	}

	public void stopTrackingTouch()
	{
		this.user_input.stopTrackingTouch();
	}

	public ShuffleMatch3Input user_input;
	public HookPointPtr hook_setClickPoint;

	public void click(PointPtr point)
	{
		if (this.core.boosters.shouldApplySinglePointBooster) {
			this.core.boosters.applyBoosterToPointIfCan(point);
			this.setClickPoint(null);
		} else if (this.click_point != null) {
			if (this.canClickOnPoint(point)) {
				if (this.isPointsNearBy(this.click_point, point)) {
					this.core.swipe.swipe(this.click_point, point);
				} else {
					this.setClickPoint(null);
				}
			} else {
				this.setClickPoint(null);
			}
		} else if (this.canClickOnPoint(point)) {
			this.setClickPoint(point);
		}
	}

	/// <summary>
	/// Manhattan distance of exactly 1: (3, 4) and (4, 4) are neighbours, (3, 4) and (4, 5) are
	/// not.
	/// </summary>
	private bool isPointsNearBy(Point a, Point b)
	{
		var dx = Math.Abs(a.x - b.x);
		var dy = Math.Abs(a.y - b.y);

		if (dx + dy == 1) {
			return true;
		}

		return false;
	}

	private Algorithm algorithm;
	private ShuffleMatch3Core core;
	private PointPtr click_point;
}
