/*
 * Plays the flight of a created fruit. On a fly state change it draws the task's spare fruit at
 * the source and grows it from zero to 1.3 times the texture scale and back. At the same time it
 * moves the fruit to the target over the state's duration, removes it at the end and plays the
 * creation sound.
 */
using UnityEngine;

public class FruitCreator_BasicAnimation : BasicAnimationExtension {
	readonly FruitCreatorFeature.CreatorConfig config;
	FruitCreatorPrefab prefab;
	
	public FruitCreator_BasicAnimation(FruitCreatorFeature.CreatorConfig config) {
		this.config = config;
	}

	public override void init() {
		prefab = parent.getExtensionPrefab<FruitCreatorPrefab>(config.featureName);
	}
	
	void flyAim(StateChange state) {
		var task = state.argument as FruitCreator_Task;
		var tsf = parent.createFruit(task.flyingFruit, task.from, DrawZone.ScoreZone);
		startFlyAnimation(state.durationTime, tsf, task.from, task.to);
		parent.releaseTableSprite(task.flyingFruit.ID);	// normally we should not be needing it
	}
	
	private void startFlyAnimation(float duration, TableSprite texture, Point p, Point target_point)
	{
		float takeOffTime = 0.2f;
		var t1 = parent.pointToPoint((Vector2)target_point);

		// Take-off is capped at 47.5% of the duration, as in FlyingLayer_BasicAnimation. Example:
		// duration 0.4 caps take-off at 0.19, leaving an idle time of 0.02.
		var animClipTime = duration * 0.5f * 0.95f;
		if (takeOffTime > animClipTime) takeOffTime = animClipTime;
		
		tween.stopAllActions(texture.node);
		float idle_time = duration - takeOffTime * 2;
		// Starting from zero scale makes the fruit grow out of the source cell.
		texture.node.setScale(new Vector2(0, 0));
		float textures_scale = parent.textures_scale;
		tween.runAction(texture.node, UTweenAction.Ease(Easing.EaseIn, UTweenAction.ScaleTo(takeOffTime, textures_scale * 1.3f))
			.then(UTweenAction.DelayTime(idle_time))
			.then(UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(takeOffTime, textures_scale))), 0);
		tween.runAction(texture.node, UTweenAction.MoveTo(duration, t1).then(UTweenAction.RemoveFromParent()), 0);
		
		if (prefab.soundFruitCreate != null) SoundManager.playEffectOnce(prefab.soundFruitCreate, (int) (200));
	}

	void onDetonate(StateChange change) {
		var newState = change.newState;
		
		if (newState == config.StateFlyPerformFly) {
			flyAim(change);
		}
	}
	
	/// <summary>
	/// Only fly-tag states in the config's StateZone reach onDetonate, which then handles only
	/// StateFlyPerformFly.
	/// </summary>
	public override void registerStateListeners(StateRouter router) {
		router.registerNewStateListener(config.StateZone, config.StateFlyTag, onDetonate);
	}
}
