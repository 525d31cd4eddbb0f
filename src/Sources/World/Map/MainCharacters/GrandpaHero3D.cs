/*
 * Gives the grandpa hero fifteen named actions: twelve full actions and three short head or hand
 * gestures. Each is built on demand by a private factory that plays an animation, sometimes with
 * one of the serialized tool objects, and then appends a fixed wait. initSupportedActions ties
 * every name constant to its factory and a HeroActionType, links the tea chair click category to
 * DrinkTea, and passes Reading and Phoning to selfPerforming. DrinkTea is the only action marked
 * WorldObjectRequired and the only one whose factory reads its parameter: it walks to the clicked
 * object before sitting with the cup.
 */
using System.Collections.Generic;
using Sources.World.Map.Entities;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters
{
	public class GrandpaHero3D : Hero3D
	{
		/// <summary>
		/// Each of these objects is used by exactly one factory, which reads the field when it is
		/// called, not when the action is registered.
		/// </summary>
		public GameObject hammer;
		public GameObject fixTool;
		public GameObject ladder;
		public GameObject cupOfTea;
		public GameObject newspaper;
		public GameObject phone;
		public GameObject woodenTool;
		public GameObject shovel;
		public GameObject saw;

		/// <summary>
		/// The registration calls receive these string values, not the constant names, so
		/// Action_ClimbLadder goes in as "ClimLadder" and any lookup by string has to use that
		/// spelling.
		/// </summary>
		private const string Action_Hamerring = "Hammering";
		private const string Action_Fixing = "Fixing";
		private const string Action_ClimbLadder = "ClimLadder";
		private const string Action_SitDrink = "DrinkTea";
		private const string Action_Scared = "Scared";
		private const string Action_Reading = "Reading";
		private const string Action_Phoning = "Phoning";
		private const string Action_WoodenToolRepairing = "WoodenToolRepairing";
		private const string Action_Applause = "Applause";
		private const string Action_WorkWithShovel = "WorkWithShovel";
		private const string Action_ShowDirection = "ShowDirection";
		private const string Action_SawWorking = "SawWorking";

		/// <summary>
		/// The three short gestures all play a plain animation with no prop and append a wait of 2.
		/// </summary>
		private const string Actions_Small_ShakeHead = "SmallShakeHead";
		private const string Actions_Small_ScratchHead = "SmallScratchHead";
		private const string Actions_Small_HandsExplain = "SmallHandsExplain";

		protected override void initSupportedActions()
		{
			action(Action_Hamerring, hammeringAction, HeroActionType.NoRequirements);	
			action(Action_Fixing, fixingAction, HeroActionType.NoRequirements);
			action(Action_ClimbLadder, climbingAction, HeroActionType.NoRequirements);
			// This is the only WorldObjectRequired registration here, matching the only factory
			// that dereferences parameter.interactionWith.
			action(Action_SitDrink, sittingDrinkAction, HeroActionType.WorldObjectRequired);
			action(Action_Scared, scaredAction, HeroActionType.NoRequirements);
			action(Action_Reading, readingAction, HeroActionType.NoRequirements);
			action(Action_Phoning, phoningAction, HeroActionType.NoRequirements);
			action(Action_WoodenToolRepairing, woodenToolRepairingAction, HeroActionType.NoRequirements);
			action(Action_Applause, applauseAction, HeroActionType.NoRequirements);
			action(Action_WorkWithShovel, workWithShovelAction, HeroActionType.NoRequirements);
			action(Action_ShowDirection, showDirectionAction, HeroActionType.NoRequirements);
			action(Action_SawWorking, sawWorkingAction, HeroActionType.NoRequirements);
			
			action(Actions_Small_ShakeHead, shakeHeadAction, HeroActionType.NoRequirements);
			action(Actions_Small_ScratchHead, scratchHeadAction, HeroActionType.NoRequirements);
			action(Actions_Small_HandsExplain, handsExplainAction, HeroActionType.NoRequirements);

			// Pairs the tea chair click category with the same DrinkTea string registered with
			// sittingDrinkAction above, so both are linked through one constant.
			reaction(ClickActionCategory.ChairForGrandpaTeaing, Action_SitDrink);

			// Both names were registered above through action(), and the same constants are used
			// here so the strings stay identical.
			selfPerforming(Action_Reading);
			selfPerforming(Action_Phoning);
		}

		private IHeroAction handsExplainAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("small_hands_explain", 0.1f);
			return animActionWithObject.appendWaitTime(2);
		}
		
		private IHeroAction scratchHeadAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("small_scratch_head", 0.1f);
			return animActionWithObject.appendWaitTime(2);
		}

		private IHeroAction shakeHeadAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("small_shake_head", 0.1f);
			return animActionWithObject.appendWaitTime(2);
		}
		
		private IHeroAction sawWorkingAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("work_with_saw", saw, 0.2f);
			return animActionWithObject.appendWaitTime(2.5f);
		}

		private IHeroAction showDirectionAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("show_direction", 0.1f);
			return animActionWithObject.appendWaitTime(2);
		}

		private IHeroAction workWithShovelAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("work_with_shovel", shovel, 0.2f);
			return animActionWithObject.appendWaitTime(3.2f);
		}

		private IHeroAction applauseAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("applause", 0.1f);
			return animActionWithObject.appendWaitTime(2.7f);
		}

		private IHeroAction woodenToolRepairingAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("wooden_tool_repairing", woodenTool, 0.2f);
			return animActionWithObject.appendWaitTime(2.6f);
		}

		private IHeroAction phoningAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("phoning", phone, 0.1f);
			// At 8.3 this is the longest wait appended by any factory in this class; fixing and
			// hammering come next at 4.8 and 4.
			return animActionWithObject.appendWaitTime(8.3f);
		}

		private IHeroAction readingAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("reading", newspaper, 0.1f);
			return animActionWithObject.appendWaitTime(2.4f);
		}

		private IHeroAction scaredAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("scared", 0.2f);
			return animActionWithObject.appendWaitTime(1.6f);
		}

		private IHeroAction sittingDrinkAction(HeroActionParameter parameter)
		{
			// This offset is added to the clicked object's position to get the spot the hero is
			// sent to: an object at (2, 0, 5) gives a target of (1.99, 0, 4.9).
			Vector3 vector3 = new Vector3(-0.01f, 0f, -0.1f);
			SerObject interactionWith = parameter.interactionWith;
			Vector3 position = interactionWith.position + vector3;
			// The move comes before the sitting animation in the list, so the hero is placed at
			// the offset position facing Angle180 before the cup animation is queued.
			List<IHeroAction> list = new List<IHeroAction>
			{
				new HeroAction_MoveTo(position, WalkTargetAction.Angle180, true),
				new HeroAction_PlayAnimationWithObject("sitting_drink", cupOfTea, 0.1f)
			};
			IHeroAction listWother = new HeroAction_List(list);
			// The wait is appended to the whole move-and-sit list, not to the animation alone.
			return listWother.appendWaitTime(2.4f);
		}

		private IHeroAction hammeringAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("hammering", hammer, 0.2f);
			return animActionWithObject.appendWaitTime(4);
		}

		private IHeroAction fixingAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("fixing", fixTool, 0.2f);
			return animActionWithObject.appendWaitTime(4.8f);
		}

		private IHeroAction climbingAction(HeroActionParameter parameter)
		{
			// The wait of 1 is the shortest in this class, and 0.3 is the largest animation
			// argument used here.
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("climbing_ladder", ladder, 0.3f);
			return animActionWithObject.appendWaitTime(1);
		}
	}
}
