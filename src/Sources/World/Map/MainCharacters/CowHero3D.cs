/*
 * Cow hero with one eating action: play the "eating" animation, then wait 4 seconds.
 */
using UnityEngine;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Walking;
using Sources.World.Map.Viewer;

namespace Sources.World.Map.MainCharacters
{
    public class CowHero3D : Hero3D
    {
		private const string Action_Eating = "Eating";

        protected override void initSupportedActions()
        {
			// Only one action is registered, and it has no reaction or selfPerforming entry.
			action(Action_Eating, eatingAction, HeroActionType.NoRequirements);
		}

		private IHeroAction eatingAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"eating", 0.1f);
			
			return HeroAction.appendWaitTime(action, 4f);
		}
    }
}
