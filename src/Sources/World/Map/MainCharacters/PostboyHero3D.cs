/*
 * Gives the postboy three actions with no requirements. Each plays an animation together with a
 * prop prefab through HeroAction_PlayAnimationWithObject and adds a fixed wait time. The box
 * animations use a 0.2 second transition, while the envelope animation uses 0.1 seconds.
 */
using Sources.World.Map.MainCharacters.Actions;
using UnityEngine;

namespace Sources.World.Map.MainCharacters {
	public class PostboyHero3D : Hero3D {
		const string Action_BringBox = "BringBox";
		const string Action_PutBox = "PutBox";
		const string Action_StayWithEnvelope = "StayWithEnvelope";

		/// <summary>
		/// Props passed to the animation actions; postBox is used by both box actions.
		/// </summary>
		public GameObject postBox;	
		public GameObject postEnvelope;

		protected override void initSupportedActions() {
			action(Action_BringBox, bringBoxAction, HeroActionType.NoRequirements);
			action(Action_PutBox, putBoxAction, HeroActionType.NoRequirements);
			action(Action_StayWithEnvelope, stayWithEnvelopeAction, HeroActionType.NoRequirements);
		}

		IHeroAction bringBoxAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimationWithObject("bring-box", postBox, 0.2f);
			// Bring-box has only 1 second appended, the shortest of the three.
			return HeroAction.appendWaitTime(anim, 1f);
		}

		IHeroAction putBoxAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimationWithObject("put-box", postBox, 0.2f);
			return HeroAction.appendWaitTime(anim, 3.53f);
		}

		IHeroAction stayWithEnvelopeAction(HeroActionParameter parameter) {
			IHeroAction anim = new HeroAction_PlayAnimationWithObject("stay-with-envelope", postEnvelope, 0.1f);
			return HeroAction.appendWaitTime(anim, 2.4f);
		}
	}
}
