/*
 * Gives the neighbour six named actions. Sitting is the only one that needs a world object. The
 * other five (Wave, Laugh, Repairing, Thinking and Applause) each play a single animation with a
 * 0.1 second transition, and appendWaitTime adds a fixed time between 2.5 and 3.2 seconds. No
 * click reactions or self-performing actions are registered, so these are reached by name.
 */
using Sources.World.Map.MainCharacters.Actions;

namespace Sources.World.Map.MainCharacters {
	public class NeighbourHero3D : Hero3D {
		const string Action_Waving = "Wave";
		const string Action_Laughing = "Laugh";
		const string Action_Repairing = "Repairing";
		const string Action_Sitting = "Sitting";
		const string Action_Thinking = "Thinking";
		const string Action_Applause = "Applause";

		protected override void initSupportedActions() {
			action(Action_Waving, wavingAction, HeroActionType.NoRequirements);
			action(Action_Laughing, laughingAction, HeroActionType.NoRequirements);
			action(Action_Repairing, repairingAction, HeroActionType.NoRequirements);
			action(Action_Sitting, sittingAction, HeroActionType.WorldObjectRequired);
			action(Action_Thinking, thinkingAction, HeroActionType.NoRequirements);
			action(Action_Applause, applauseAction, HeroActionType.NoRequirements);
		}

		IHeroAction applauseAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("applause", 0.1f);
			return HeroAction.appendWaitTime(anim, 2.7f);
		}

		IHeroAction thinkingAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("thinking", 0.1f);
			return HeroAction.appendWaitTime(anim, 2.5f);
		}

		IHeroAction sittingAction(HeroActionParameter parameter) {
			// The same move-then-sit sequence as the mom: target is the object position plus
			// (-0.01, 0, -0.1), reached facing Angle180, and then sitting with 2.4 seconds
			// appended.
			UnityEngine.Vector3 offsetToAlign = new UnityEngine.Vector3(-0.01f, 0, -0.1f);
			Sources.World.Map.Entities.SerObject obj = parameter.interactionWith;
			UnityEngine.Vector3 lookTo = obj.position + offsetToAlign;
			// The object is non-null here because runHeroActionByName rejects WorldObjectRequired
			// actions without one.
			return HeroAction.appendWaitTime(new HeroAction_List(new System.Collections.Generic.List<IHeroAction> {
				new HeroAction_MoveTo(lookTo, Sources.World.Map.Walking.WalkTargetAction.Angle180, true),
				new HeroAction_PlayAnimation("sitting", 0.1f)}),
					2.4f);
		}

		IHeroAction wavingAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("wave", 0.1f);
			return HeroAction.appendWaitTime(anim, 3f);
		}

		IHeroAction laughingAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("laugh", 0.1f);
			return HeroAction.appendWaitTime(anim, 3.2f);
		}

		IHeroAction repairingAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("repairing", 0.1f);
			return HeroAction.appendWaitTime(anim, 3.2f);
		}
	}
}
