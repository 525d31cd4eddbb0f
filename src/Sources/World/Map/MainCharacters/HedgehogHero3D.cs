/*
 * Gives the hedgehog a single Sniffing action: a plain animation followed by a wait of 4, which
 * needs no world object and ignores its parameter.
 */
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Viewer;

namespace Sources.World.Map.MainCharacters
{
	public class HedgehogHero3D : Hero3D
	{
		private const string Action_Sniffing = "Sniffing";

		protected override void initSupportedActions()
		{
			action(Action_Sniffing, sniffingAction, HeroActionType.NoRequirements);
		}

		private IHeroAction sniffingAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("sniffing", 0.1f);
			return animActionWithObject.appendWaitTime(4);
		}
	}
}
