/*
 * Moves layer pieces to random new cells after a user-initiated detonation. The detonation-start
 * callback arms a flag, and the next detonation-step callback consumes it. That step pairs each
 * cell carrying the layer with a shuffled candidate cell, removes the layer at the source and adds
 * it at the destination after a delay proportional to distance. It also sends a fly state change
 * to animation, where FlyingLayer_BasicAnimation tweens a sprite from source to target with a
 * take-off rotation and scale.
 */
using System;
using DragonBones.Unity;
using System.Collections.Generic;
using UnityEngine;

public class FlyingLayer_Task
{
	public Point from;
	public Point to;
}

public class FlyingLayer_AlgorithmExtension : Layers_AlgorithmExtension
{
	private const int StartDelay = 100;
	private const int OneCellFlyTime = 300;

	protected int layerId;
	readonly FlyingLayerFeature.FlyConfig flyConfig;
	/// <summary>
	/// Set only by a user-initiated detonation start and cleared by the first step that sees it, so
	/// each user action causes one move.
	/// </summary>
	bool is_going_to_fly;

	protected FlyingLayer_AlgorithmExtension(StandartLayers.Config config) : base(config) {
		layerId = this.config.layerInfo.layerId;
		flyConfig = config as FlyingLayerFeature.FlyConfig;
	}
	
	/// <summary>
	/// The dictionary is used as a set: its keys are every point with a positive layer count, and
	/// the values are placeholders set to 1.
	/// </summary>
	private Dictionary<Point, int> getLadybirdsPosition() {
		var ladybirds_position = new Dictionary<Point, int>();
		algorithm.table.forEach(
			(cell, point) => { if (cell.getLayer(layerId) > 0) ladybirds_position[point] = 1; }
		);
		return ladybirds_position;
	}
	
	protected virtual void hook_detonateEverything_start(bool user_iniated) {
		if (user_iniated) is_going_to_fly = true;
	}
	
	/// <summary>
	/// Subclasses can override this to restrict destinations; the base accepts any cell that does
	/// not already carry the layer.
	/// </summary>
	protected virtual bool canFlyToCell(Cell cell) {
		return true;
	}

	protected virtual void onLayerStartingFlying(int delay, FigureDetonation info, Point point, Cell cell) {}
	
	private float getPointDistance(Point a, Point b) {
		return Vector2.Distance((Vector2)a, (Vector2)b);
	}
	
	protected virtual bool hook_detonateEverything_step(int iteration) {
		if (is_going_to_fly) {
			is_going_to_fly = false;

			var old_positions = getLadybirdsPosition();
			var candidates = new List<Point>();
			algorithm.table.forEach(
				(cell, p) => {
					if (
						(!old_positions.ContainsKey(p))
						&& (canFlyToCell(cell))
					) {
						candidates.Add(p);
					}
				}
			);
			
			// Each candidate index is used at most once, so two pieces never get the same
			// destination.
			URandom.shuffleArray(candidates);

			int j = 0;
			foreach (var item in old_positions) {
				// When there are more pieces than candidates, the extra pieces stay where they
				// are.
				if (j >= candidates.Count) continue;
				
				var from = item.Key;
				var to = candidates[j];
				var old_cell = algorithm.table.getCell(from);
				var new_cell = algorithm.table.getCell(to);
				
				var info = FigureDetonation.createFromPoint(from);
				// Example: flying from (0,0) to (3,4) is distance 5, giving 5 * 300 = 1500, which
				// is used both as the animation duration and as the delay before the layer is
				// added at the destination.
				int distance = (int) (getPointDistance(from, to) * OneCellFlyTime);
				
				info.addAnimationAction(
					from,
					StateChange.create(
						flyConfig.StateFlyPerformFly, from,
						distance, 0, 0,
						new FlyingLayer_Task() { from = from, to = to}
				));

				// Removal happens at delay 0 while the add waits for the flight time, so the
				// source loses the layer at once and the target gains it when the flight ends.
				removeLayerSinglePoint(0, info, from, old_cell, 1, true);
				addLayerSinglePoint(distance, info, to, new_cell, 1, false, true);
				
				onLayerStartingFlying(0, info, from, old_cell);
				
				core.calculateDetonation.sendToAnimation(info, StartDelay);
				
				j++;
			}
			
			return true;	// handled, should be skipped
		}

		return false;
	}
	
	/// <summary>
	/// The base callbacks are kept and this one is appended; a null base list is replaced with a
	/// new one.
	/// </summary>
	public override List<DetonationStartCallback> getDetonationStartCallbacks() {
		var a = base.getDetonationStartCallbacks();
		if (a == null) a = new List<DetonationStartCallback>();
		a.Add(hook_detonateEverything_start);
		return a;
	}
	
	public override List<DetonationStepCallback> getDetonationStepCallbacks() {
		var a = base.getDetonationStepCallbacks();
		if (a == null) a = new List<DetonationStepCallback>();
		a.Add(hook_detonateEverything_step);
		return a;
	}

	/// <summary>
	/// Adds one fly animation bound to the first Layers_BasicAnimationExtension found. The break is
	/// needed because adding to el while enumerating it would make the foreach throw on its next
	/// step.
	/// </summary>
	public override List<AnimationExtension> getAnimationExtensions() {
		var el = base.getAnimationExtensions();
		foreach (var a in el) {
			var l_anim = a as Layers_BasicAnimationExtension;
			if (l_anim != null) {
				el.Add(new FlyingLayer_BasicAnimation(flyConfig, l_anim));
				break;
			}
		}
		return el;
	}
}

public class FlyingLayer_BasicAnimation : BasicAnimationExtension
{
	readonly FlyingLayerFeature.FlyConfig config;
	public Layers_BasicAnimationExtension extension;
	FlyingLayer_Prefab flyingPrefab;
	
	public FlyingLayer_BasicAnimation(FlyingLayerFeature.FlyConfig config, Layers_BasicAnimationExtension extension) {
		this.config = config;
		this.extension = extension;
	}

	/// <summary>
	/// Uses the prefab's fly clip when it is valid, played in a loop at the source point; otherwise
	/// a static layer texture is placed there. In both cases the sprite moves to the target over
	/// the state's duration and is removed afterwards.
	/// </summary>
	void flyAim(StateChange state) {
		var task = state.argument as FlyingLayer_Task;
		if (task == null) return;
		
		// The as-cast yields null when the layer prefab is not a FlyingLayer_Prefab, which selects
		// the fallback texture.
		flyingPrefab = parent.getExtensionPrefab<Layers_Prefab>(config.featureName) as FlyingLayer_Prefab;
		if (flyingPrefab != null && DragonBonesClip.isValid(flyingPrefab.flyAnimation)) {
			var animSprite = new FeatureSprite(flyingPrefab.flyAnimation);
			var texture = createTableSpriteAnimation(parent, animSprite, task.from);
			startFlyAnimation(parent, state.durationTime, texture, task.from, task.to, true);
		} else {
			var f_texture = extension.createLayerTextureForPlacing((Vector2)task.from, 1, DrawZone.ScoreZone, 600);
			parent.placeTextureOnTable(f_texture.texture, (Vector2)task.from);
			startFlyAnimation(parent, state.durationTime, f_texture.texture, task.from, task.to, true);
		}
	}

	/// <summary>
	/// Vector2.Angle is unsigned (0 to 180), so the sign of the cross product's z picks the side.
	/// Example: from up (0,1) to right (1,0) the angle is 90 and z = 0*0 - 1*1 = -1, so the result
	/// is 270.
	/// </summary>
	static float PosNegAngle(Vector2 a1, Vector2 a2)
	{
		float angle = Vector2.Angle(a1, a2);
		var cross = Vector3.Cross(a1, a2);
		if (cross.z < 0) {
			angle = 360 - angle;
		}
		return angle;
	}

	public static void startFlyAnimation(BasicAnimation parent, float duration, TableSprite texture, Point p, Point target_point, bool removeFromParent)
	{
		float takeOffTime = 0.2f;
		var t1 = parent.pointToPoint((Vector2)target_point);
		var t2 = parent.pointToPoint((Vector2)p);

		// Take-off is capped at 47.5% of the duration so that both take-off phases fit. Example:
		// duration 0.3 caps take-off at 0.1425, leaving an idle time of 0.3 - 0.285 = 0.015.
		var animClipTime = duration * 0.5f * 0.95f;
		if (takeOffTime > animClipTime)
			takeOffTime = animClipTime;
		var v = new Vector2(t1.x - t2.x, t1.y - t2.y);
		float fly_angle = PosNegAngle(Vector2.up, v);

		float idle_time = duration - takeOffTime * 2;
		moveObject(parent, texture.node, takeOffTime, fly_angle, idle_time, duration, t1, removeFromParent);
	}

	/// <summary>
	/// Three tweens run in parallel on the node: rotate to the heading and back to 0, scale up by
	/// 1.3 and back, and a move over the full duration. stopAllActions first cancels earlier
	/// tweens, and only the move chain carries the removal.
	/// </summary>
	private static void moveObject(BasicAnimation parent, UTweenable node, float TakeOffTime, float fly_angle, float idle_time, float duration, Vector2 position, bool removeFromParent) {
		var tween_anim = parent.tween;
		tween_anim.stopAllActions(node);
		tween_anim.runAction(node, UTweenAction.Ease(Easing.EaseIn, UTweenAction.RotateTo(TakeOffTime, fly_angle))
		                     .then(UTweenAction.DelayTime(idle_time))
		                     .then(UTweenAction.Ease(Easing.EaseOut, UTweenAction.RotateTo(TakeOffTime, 0))), 0);
		float textures_scale = parent.textures_scale;
		tween_anim.runAction(node, UTweenAction.Ease(Easing.EaseIn, UTweenAction.ScaleTo(TakeOffTime, textures_scale * 1.3f))
		                     .then(UTweenAction.DelayTime(idle_time))
		                     .then(UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(TakeOffTime, textures_scale))), 0);
		var a = UTweenAction.MoveTo(duration, position);
		if (removeFromParent) {
			a = a.then(UTweenAction.RemoveFromParent());
		}
		tween_anim.runAction(node, a, 0);
	}
	
	/// <summary>
	/// The sprite is sized as a square from real_width. Its clip loops without end because removing
	/// the node ends it.
	/// </summary>
	private static TableSprite createTableSpriteAnimation(BasicAnimation parent, FeatureSprite featureSprite, Point p) {
		var texture_anim = parent.createSpriteOptimised(featureSprite, DrawZone.ScoreZone, 600);
		texture_anim.width = parent.real_width;
		texture_anim.height = parent.real_width;
		var pos = (Vector2) parent.pointToPoint((Vector2)p);
		texture_anim.node.setPosition(pos);
		var dragon = texture_anim.getDragonBonesRenderer();
		if (dragon != null) {
			dragon.playInfiniteCurrentClip();
		}
		return texture_anim;
	}

	void onDetonate(StateChange change) {
		var newState = change.newState;
		
		if (newState == config.StateFlyPerformFly) {
			flyAim(change);
		}
	}
	
	/// <summary>
	/// Only states under StateFlyTag in the config's StateZone reach onDetonate, which then filters
	/// further to StateFlyPerformFly.
	/// </summary>
	public override void registerStateListeners(StateRouter router) {
		router.registerNewStateListener(config.StateZone, config.StateFlyTag, onDetonate);
	}
}
