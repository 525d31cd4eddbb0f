/*
 * Duck hero with one action: the "wings_flutter" animation followed by a 2.4 second wait.
 */
using UnityEngine;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Walking;
using Sources.World.Map.Viewer;

namespace Sources.World.Map.MainCharacters
{
    public class DuckHero3D : Hero3D
    {
		private const string Action_WingsFluttering = "WingsFluttering";

        protected override void initSupportedActions()
        {
			action(Action_WingsFluttering, wingsFlutterAction, HeroActionType.NoRequirements);
		}

		/// <summary>
		/// The parameter is ignored, so every trigger of this action gives the same sequence.
		/// </summary>
		private IHeroAction wingsFlutterAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"wings_flutter", 0.1f);

			return HeroAction.appendWaitTime(action, 2.4f);
		}
    }
}
