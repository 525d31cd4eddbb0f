/*
 * Gives the mom character three named actions: Sitting needs a world object, Delight and
 * TakeFlower do not. Each plays one animation and has HeroAction.appendWaitTime add a fixed
 * duration to it. No click reactions are registered here, so these actions are reached by name.
 */
using Sources.World.Map.MainCharacters.Actions;

namespace Sources.World.Map.MainCharacters {
	public class MomHero3D : Hero3D {
		const string Action_Sitting = "Sitting";
		const string Action_Delight = "Delight";
		const string Action_TakeFlower = "TakeFlower";

		public UnityEngine.GameObject flower;

		protected override void initSupportedActions() {
			action(Action_Sitting, sittingAction, HeroActionType.WorldObjectRequired);
			action(Action_Delight, delightAction, HeroActionType.NoRequirements);
			action(Action_TakeFlower, takeFlower, HeroActionType.NoRequirements);
		}

		IHeroAction takeFlower(HeroActionParameter parameter) {
			// The flower prefab is passed with the take_flower animation.
			IHeroAction anim = new HeroAction_PlayAnimationWithObject("take_flower", flower, 0.1f);
			return HeroAction.appendWaitTime(anim, 3.2f);
		}

		IHeroAction delightAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("delight", 0.1f);
			return HeroAction.appendWaitTime(anim, 2.4f);
		}

		IHeroAction sittingAction(HeroActionParameter parameter) {
			// The move target is the object's position shifted by (-0.01, 0, -0.1);
			// runHeroActionByName has already refused a missing object for this
			// WorldObjectRequired action.
			UnityEngine.Vector3 offsetToAlign = new UnityEngine.Vector3(-0.01f, 0, -0.1f);
			Sources.World.Map.Entities.SerObject obj = parameter.interactionWith;
			UnityEngine.Vector3 lookTo = obj.position + offsetToAlign;
			// Moves with Angle180 and then plays sitting, both inside one list, with 2.4 seconds
			// appended.
			return HeroAction.appendWaitTime(new HeroAction_List(new System.Collections.Generic.List<IHeroAction> {
				new HeroAction_MoveTo(lookTo, Sources.World.Map.Walking.WalkTargetAction.Angle180, true),
				new HeroAction_PlayAnimation("sitting", 0.1f)}),
					2.4f);
		}
	}
}
