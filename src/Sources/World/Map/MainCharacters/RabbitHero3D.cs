/*
 * Gives the rabbit three actions with no requirements (Jump, Sniff and InHands), each playing one
 * animation with a fixed time appended. Sniff is also marked self-performing, so
 * getSelfPerformingActions offers it unless the rabbit is idle.
 */
using Sources.World.Map.MainCharacters.Actions;

namespace Sources.World.Map.MainCharacters {
	public class RabbitHero3D : Hero3D {
		const string Action_Sniff = "Sniff";
		const string Action_Jump = "Jump";
		const string Action_InHands = "InHands";

		protected override void initSupportedActions() {
			action(Action_Jump, jumpAction, HeroActionType.NoRequirements);
			action(Action_Sniff, sniffAction, HeroActionType.NoRequirements);
			action(Action_InHands, sitInHandsAction, HeroActionType.NoRequirements);
			// Sniff has to be registered with action first, because runHeroActionByName reports
			// Failed for an id it cannot find.
			selfPerforming(Action_Sniff);
		}

		IHeroAction sniffAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("sniff", 0.1f);
			return HeroAction.appendWaitTime(anim, 4f);
		}

		IHeroAction jumpAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("jump", 0.1f);
			return HeroAction.appendWaitTime(anim, 1.23f);
		}

		IHeroAction sitInHandsAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("in_hand", 0.1f);
			return HeroAction.appendWaitTime(anim, 3.2f);
		}
	}
}
