/*
 * Draws and animates timer fruits. Each timer fruit sprite gets a child label that shows its
 * countdown. The label text changes on quantity states. On detonate states the old sprite shrinks
 * and fades out while the replacement fruit from the state argument grows in. For the move-erasing
 * variant, the sprite first flies to the moves label, and when it arrives the remaining moves are
 * set to zero. The algorithm extension queues these states, and they arrive through the feature's
 * zone and tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimerFruit_BasicAnimation : CustomFruit_BasicAnimation {

	private TimerFruit_Prefab tf_prefab;

	public TimerFruit_BasicAnimation(CustomFruit_Config config) : base(config) {
	}

	public override void init() {
		base.init ();

		// tf_prefab is read after base.init, which provides base.prefab. It is null if the prefab
		// is not a TimerFruit_Prefab.
		tf_prefab = base.prefab as TimerFruit_Prefab;
	}

	/// <summary>
	/// Finds the first UILabel under the sprite renderer. Any null along the way makes this do
	/// nothing.
	/// </summary>
	void setFruitCount(TableSprite sp, int count) {
		if (sp != null) {
			var ren = sp.getSpriteRenderer ();
			if (ren != null) {
				var label = ren.GetComponentInChildren<UILabel> ();
				if (label != null) {
					label.text = count.ToString();
				}
			}
		}
	}

	TableSprite createFruitTimer(Fruit fruit, Point p, DrawZone zone) {
		// Other fruit types get null, so other creators can draw them.
		if (fruit.type == fruitType) {
			TableSprite sp = createFruit(fruit, p, zone);

			if (sp != null) {
				var timercount = TimerFruit_AlgorithmExtension.getFruitTimerCount(fruit);
				var ren = sp.getSpriteRenderer ();
				// The label is a child of the renderer's object, so it moves and scales with the
				// fruit.
				var label_go = NGUITools.AddChild(ren.gameObject, tf_prefab.prefabLabel);

				var label = label_go.GetComponent<UILabel>();;
				// The label covers 70% of the sprite's width and 60% of its height, and sits 10%
				// of the height below the centre. For example, a 100×100 sprite gives a 70×60
				// label at y -10.
				label.width = Mathf.RoundToInt(sp.width*0.7f);
				label.height = Mathf.RoundToInt(sp.height*0.6f);
				label_go.transform.localPosition = new Vector3(0, -sp.height*0.1f, 0f);

				label.effectColor = tf_prefab.getTimerOutlineColor(fruit);
				// The label depth is one above the fruit, so it draws over it.
				label.depth = sp.depth + 1;

				setFruitCount(sp, timercount);
			}
			return sp;
		}
		return null;
	}

	#region overrides ------------------------------------

	public override List<FruitSpriteCreator> getFruitCreators() {
		var outer = new List<FruitSpriteCreator>();
		outer.Add(createFruitTimer);
		return outer;
	}

	#endregion

	#region callbacks ------------------------------------

	void changeQuantity(StateChange state) {
		// The sprite may already be gone, and then the update is skipped.
		TableSprite fruitSp = parent.getTableSprite (state.textureId);
		if (fruitSp == null) {
			return;
		}
		TimerFruit_AnimationInfo animationInfo = state.argument as TimerFruit_AnimationInfo;

		setFruitCount (fruitSp, animationInfo.newCount);

		SoundManager.playEffectOnce (tf_prefab.soundTimerTick, 200);

	}

	void hideFruit(int ft_id) {
		parent.releaseTableSprite (ft_id);

		var ft = parent.getTableSprite (ft_id);
		if (ft != null) {
			// Running scale and alpha tweens are stopped first, so the new shrink and fade are not
			// mixed with them.
			tween.stopAllActionsByField (ft.node, UTweenAction.Field.Scale);
			tween.stopAllActionsByField (ft.node, UTweenAction.Field.AlphaWidget);
			tween.runAction (ft.node, UTweenAction.ScaleTo (0.1476f, 0.01f));
			// The fade takes twice as long as the shrink to 0.01. The node is removed only when
			// the fade ends.
			tween.runAction (ft.node, UTweenAction.FadeToWidget (0.2952f, 0).then (UTweenAction.RemoveFromParent ()));
		}
		
	}

	void placeNewFruit(StateChange state) {
		Fruit nextFruit = state.argument as Fruit;
		// The argument is the normal fruit that replaced the timer in the algorithm. Without it,
		// nothing is placed.
		if (nextFruit != null) {
			Point p = state.point;
			
			TableSprite ft = parent.createFruit (nextFruit, p, DrawZone.Default);
            runShowAnimation(ft);
		}
	}

	private void runShowAnimation(TableSprite ft) 
	{
		// The sprite starts transparent at scale 0.01, then fades and grows to full over 0.2952
		// seconds.
		ft.node.setAlphaWidget(0);
		ft.node.setScale(new Vector2(0.01f, 0.01f));
		tween.stopAllActionsByField(ft.node, UTweenAction.Field.Scale);
		tween.runAction(ft.node, UTweenAction.FadeToWidget(0.2952f, 1));
		tween.runAction(ft.node, UTweenAction.ScaleTo(0.2952f, 1));
    }

	void detonateTimer(StateChange state) {
		hideFruit(state.textureId);
		placeNewFruit(state);
	}

	void eraseMoves() {
		parent.game_status.subtractMoves(parent.game_status.moves);
	}

	void detonateTimerAndEraseMoves(StateChange state) {
		// If there is no sprite to fly, the moves are erased at once and the swap happens without
		// the flight.
		var tableFruit = parent.getTableSprite (state.textureId);
		if (tableFruit == null)
		{
			eraseMoves ();
			placeNewFruit(state);
			hideFruit(state.textureId);
			return;
		}
		Vector3 endPos = this.parent.movesLabel.transform.position;
		// The moves label's world position is turned into score-zone local coordinates, because
		// the sprite is moved into that zone.
		endPos = this.parent.scoreZone.transform.InverseTransformPoint(endPos);

		UI2DSprite ren = tableFruit.getSpriteRenderer();
		// Moving the renderer under the score zone lets it fly over the panels outside the board.
		// NGUI is told the parent changed.
		ren.transform.parent = parent.scoreZone.transform;
		NGUITools.MarkParentAsChanged(ren.gameObject);
		
		placeNewFruit(state);

		// The flight takes half the state duration and ends 65 units to the right of the label.
		// Moves are erased and the sprite hidden only on arrival.
		flyToMovesPanel(state.durationTime * 0.5f, tableFruit, new Vector2(endPos.x+65, endPos.y), 
			delegate() {
				eraseMoves ();
				hideFruit(state.textureId);
			}
		);

		SoundManager.playEffectOnce (tf_prefab.soundTimerLose, 300);
	}

	void flyToMovesPanel(float time, TableSprite sp, Vector2 end_position, CallbackVoid callback) {

		float anitmateDuration = time;
		tween.runAction (sp.node, UTweenAction.MoveTo (anitmateDuration, end_position));
		// The move runs over the whole time. The scale-up to 2 starts after 20% and ends with it,
		// and the callback runs after the full time.
		tween.runAction( sp.node, 
			UTweenAction.DelayTime(anitmateDuration*0.2f).then(UTweenAction.ScaleTo(anitmateDuration*0.8f, 2))
				.then(UTweenAction.CallFunc(callback)), 0);
	}

	/// <summary>
	/// defines action change_state call the method for that
	/// </summary>
	/// <param name="change">Change.</param>
	void onDetonate(StateChange change) {
		// The three states are matched against TimerFruitFeature's ids, and other states are
		// ignored.
		var newState = change.newState;
		if (newState == TimerFruitFeature.StateChangeQuantity) {
			changeQuantity(change);
		} else if (newState == TimerFruitFeature.StateDetonate) {
			detonateTimer(change);
		} else if (newState == TimerFruitFeature.StateDetonateAndEraseMoves) {
			detonateTimerAndEraseMoves(change);
		}
	}

	#endregion
	
	#region hooks ------------------------------------
	/// <summary>
	/// Registering all state change lister linked to this feature
	/// </summary>
	public override void registerStateListeners(StateRouter router) {
		// Listens on TimerFruitFeature's zone and tag, which are the same ones the algorithm's
		// states use.
		router.registerNewStateListener(TimerFruitFeature.StateZone, TimerFruitFeature.StateTag, new StateListener(onDetonate));
	}
	
	#endregion
}
