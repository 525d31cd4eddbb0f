/*
 * Gives the garden stylist hero three named actions, each built by a private factory that plays an
 * animation and then appends a fixed wait. Only Digging also hands a scene object, the shovel, to
 * its animation. All three are registered as NoRequirements, and no factory reads its
 * HeroActionParameter.
 */
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters
{
	public class GardenStylistHero3D : Hero3D
	{
		/// <summary>
		/// diggingAction reads this field each time it builds the action, so the object assigned at
		/// that moment is the one passed to the animation.
		/// </summary>
		public GameObject shovel;

		private const string Action_Applauds = "Applauds";
		private const string Action_Bellissimo = "Bellissimo";
		private const string Action_Digging = "Digging";

		protected override void initSupportedActions()
		{
			action(Action_Applauds, applaudsAction, HeroActionType.NoRequirements);
			action(Action_Bellissimo, bellissimoAction, HeroActionType.NoRequirements);
			action(Action_Digging, diggingAction, HeroActionType.NoRequirements);
		}
		
		private IHeroAction diggingAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimationWithObject("digging", shovel, 0.3f);
			return animActionWithObject.appendWaitTime(4);
		}
		
		private IHeroAction bellissimoAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("bellissimo", 0.2f);
			return animActionWithObject.appendWaitTime(2.6f);
		}

		private IHeroAction applaudsAction(HeroActionParameter parameter)
		{
			IHeroAction animActionWithObject = new HeroAction_PlayAnimation("applauds", 0.1f);
			return animActionWithObject.appendWaitTime(2.6f);
		}
    }
}
