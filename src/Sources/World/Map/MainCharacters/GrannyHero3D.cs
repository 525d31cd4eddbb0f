/*
 * Gives the granny hero eleven named actions, each built by a private factory that plays an
 * animation, often with one of the serialized props, and then appends a fixed wait. Watering and
 * DrinkTea are marked WorldObjectRequired, and their factories are the only ones that read
 * parameter.interactionWith. Each of those two builds a two-step list that moves the hero to the
 * clicked object and then plays its prop animation. initSupportedActions links bush and flower
 * clicks to Watering and swing clicks to DrinkTea, and passes Wipe, TakeBucket and HandsWaist to
 * selfPerforming.
 */
using System.Collections.Generic;
using Sources.World.Map.Entities;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters
{
	public class GrannyHero3D : Hero3D
	{
		/// <summary>
		/// Each prop is read by exactly one factory, at the moment that factory runs.
		/// </summary>
		public GameObject shovel;
		public GameObject wateringCan;
		public GameObject cupOfTea;
		public GameObject bucket;
		public GameObject letter;
		public GameObject bag;

		private const string Action_Digging = "Digging";
		private const string Action_Watering = "Watering";
		private const string Action_Wipe = "Wipe";
		/// <summary>
		/// This uses the same "DrinkTea" string as the grandpa's action and is built by an
		/// identical sequence, with the same offset, prop animation and wait.
		/// </summary>
		private const string Action_SitDrink = "DrinkTea";
		private const string Action_TakeBucket = "TakeBucket";
		private const string Action_HandsWaist = "HandsWaist";
		private const string Action_ReadingLetter = "ReadingLetter";
		private const string Action_BagPourOutr = "BagPourOut";
		private const string Action_Delight = "Delight";
		private const string Action_Applause = "Applause";

		/// <summary>
		/// This is the only short gesture here; like the grandpa's, it plays a plain animation and
		/// appends a wait of 2.
		/// </summary>
		private const string Actions_Small_HandsCrossed = "SmallHandsCrossed";

		protected override void initSupportedActions()
		{
			action(Action_Digging, diggingAction, HeroActionType.NoRequirements);
			action(Action_Watering, wateringAction, HeroActionType.WorldObjectRequired);
			action(Action_Wipe, wipeAction, HeroActionType.NoRequirements);
			action(Action_SitDrink, sittingDrinkAction, HeroActionType.WorldObjectRequired);
			action(Action_TakeBucket, takeBucketAction, HeroActionType.NoRequirements);
			action(Action_HandsWaist, handsOnWaistAction, HeroActionType.NoRequirements);
			action(Action_ReadingLetter, readingLetterAction, HeroActionType.NoRequirements);
			action(Action_BagPourOutr, bagPourOutAction, HeroActionType.NoRequirements);
			action(Action_Delight, delightAction, HeroActionType.NoRequirements);
			action(Action_Applause, applauseAction, HeroActionType.NoRequirements);
			
			action(Actions_Small_HandsCrossed, handsCrossedAction, HeroActionType.NoRequirements);

			// Two click categories can share one action: both Bush and Flowers map to the Watering
			// name.
			reaction(ClickActionCategory.Bush, Action_Watering);
			reaction(ClickActionCategory.Flowers, Action_Watering);
			// Swing clicks reuse the DrinkTea sequence, so the hero is moved to the swing's
			// position plus the fixed offset and plays the cup animation there.
			reaction(ClickActionCategory.Swing, Action_SitDrink);

			selfPerforming(Action_Wipe);
			selfPerforming(Action_TakeBucket);
			selfPerforming(Action_HandsWaist);
		}

		private IHeroAction handsCrossedAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("small_hands_crossed", 0.1f);
			return animActionWithObject.appendWaitTime(2);
		}

		private IHeroAction applauseAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("applause", 0.1f);
			return animActionWithObject.appendWaitTime(2.7f);
		}
		
		private IHeroAction delightAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("delight", 0.1f);
			return animActionWithObject.appendWaitTime(5.3f);
		}

		private IHeroAction bagPourOutAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("bag_pourout", bag, 0.2f);
			return animActionWithObject.appendWaitTime(2.9f);
		}

		private IHeroAction readingLetterAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("reading_letter", letter, 0.2f);
			return animActionWithObject.appendWaitTime(6.7f);
		}

		private IHeroAction handsOnWaistAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("hands_waist", 0.1f);
			return animActionWithObject.appendWaitTime(3.7f);
		}

		private IHeroAction takeBucketAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("take_bucket", bucket, 0.1f);
			return animActionWithObject.appendWaitTime(2.4f);
		}

		private IHeroAction diggingAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("digging", shovel, 0.2f);
			return animActionWithObject.appendWaitTime(4);
		}

		private IHeroAction wateringAction(HeroActionParameter parameter)
		{
			// Unlike sittingDrinkAction, the move targets the object's transform with FaceTarget
			// instead of a computed position and a fixed angle.
			IHeroAction heroActionList = new HeroAction_List(new List<IHeroAction>
			{
				new HeroAction_MoveTo(parameter.interactionWith.objectTransform, WalkTargetAction.FaceTarget, true),
				new HeroAction_PlayAnimationWithObject("watering", wateringCan, 0.1f)
			});
			// The wait of 6 comes after the whole move-and-water list.
			return heroActionList.appendWaitTime(6);
		}

		private IHeroAction wipeAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("wipe", 0.1f);
			return animActionWithObject.appendWaitTime(2.4f);
		}

		private IHeroAction sittingDrinkAction(HeroActionParameter parameter)
		{
			// With the swing at (0, 0, 3), the hero is sent to (-0.01, 0, 2.9) and faces Angle180.
			Vector3 vector3 = new Vector3(-0.01f, 0f, -0.1f);
			SerObject interactionWith = parameter.interactionWith;
			Vector3 position = interactionWith.position + vector3;
			List<IHeroAction> list = new List<IHeroAction>
			{
				new HeroAction_MoveTo(position, WalkTargetAction.Angle180, true),
				new HeroAction_PlayAnimationWithObject("sitting_drink", cupOfTea, 0.1f)
			};
			IHeroAction listWother = new HeroAction_List(list);
			return listWother.appendWaitTime(2.4f);
		}
	}
}
