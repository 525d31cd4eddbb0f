/*
 * Cat owner hero with two timed animation actions, each a play-animation step followed by a fixed
 * wait.
 */
using UnityEngine;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Walking;
using Sources.World.Map.Viewer;

namespace Sources.World.Map.MainCharacters
{
    public class CatOwnerHero3D : Hero3D
    {
		private const string Action_Scared = "Scared";
		private const string Action_CallCat = "CallCat";

        protected override void initSupportedActions()
        {
			// Neither action is marked with selfPerforming, unlike some of the cat's actions.
			action(Action_Scared, scaredAction, HeroActionType.NoRequirements);
			action(Action_CallCat, callCatAction, HeroActionType.NoRequirements);
		}

		private IHeroAction callCatAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"call_cat", 0.2f);
			
			return HeroAction.appendWaitTime(action, 5);
		}

		private IHeroAction scaredAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"scared", 0.1f);
			
			return HeroAction.appendWaitTime(action, 2.9f);
		}
    }
}
