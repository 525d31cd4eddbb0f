/*
 * Registers one action with no requirements, Applause, which plays the applause animation with 2.7
 * seconds appended through appendWaitTime.
 */
using Sources.World.Map.MainCharacters.Actions;

namespace Sources.World.Map.MainCharacters {
	public class NeighbourGirlHero3D : Hero3D {
		const string Action_Applause = "Applause";

		protected override void initSupportedActions() {
			action(Action_Applause, applauseAction, HeroActionType.NoRequirements);
		}

		IHeroAction applauseAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimation("applause", 0.1f);
			return HeroAction.appendWaitTime(anim, 2.7f);
		}
	}
}
