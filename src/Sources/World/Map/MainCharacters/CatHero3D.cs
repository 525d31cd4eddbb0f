/*
 * Cat hero whose named actions each build a fresh action object on request: timed animations, a
 * ball animation and material swaps. initSupportedActions registers every name with its factory
 * through action and marks three of them with selfPerforming. Each timed factory wraps a
 * play-animation action with a fixed wait from HeroAction.appendWaitTime. The three material
 * actions run setCatMaterial at once.
 */
using UnityEngine;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Walking;
using Sources.World.Map.Viewer;

namespace Sources.World.Map.MainCharacters
{
    public class CatHero3D : Hero3D
    {
		public GameObject ball;

		private const string Action_Bathing = "Bathing";
		private const string Action_Eating = "Eating";
		private const string Action_Licked = "Licked";
		private const string Action_BallPlaying = "Playing";
		private const string Action_Stretching = "Stretching";
		private const string Action_MakeWet = "MakeWet";
		private const string Action_MakeDirty = "MakeDirty";
		private const string Action_MakeNormal = "MakeNormal";

		public SkinnedMeshRenderer catRenderer;
		public Material materialWetCat;
		public Material materialNormalCat;
		public Material materialDirtyCat;

        protected override void initSupportedActions()
        {
			// Each factory ignores its parameter, so these actions behave the same whatever
			// triggers them.
			action(Action_Bathing, bathingAction, HeroActionType.NoRequirements);
			action(Action_Eating, eatingAction, HeroActionType.NoRequirements);
			action(Action_Licked, lickedAction, HeroActionType.NoRequirements);
			action(Action_BallPlaying, playingAction, HeroActionType.NoRequirements);
			action(Action_Stretching, stretchingAction, HeroActionType.NoRequirements);
			action(Action_MakeWet, makeCatWetAction, HeroActionType.NoRequirements);
			action(Action_MakeNormal, makeCatNormalAction, HeroActionType.NoRequirements);
			action(Action_MakeDirty, makeCatDirtyAction, HeroActionType.NoRequirements);

			selfPerforming(Action_Licked);
			selfPerforming(Action_BallPlaying);
			selfPerforming(Action_Stretching);
		}

		private IHeroAction bathingAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"bathing", 0.2f);
			
			return HeroAction.appendWaitTime(action, 2.3f);
		}

		private IHeroAction eatingAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"eating", 0.1f);
			
			return HeroAction.appendWaitTime(action, 4f);
		}

		private IHeroAction lickedAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"licked", 0.1f);
			
			return HeroAction.appendWaitTime(action, 6.7f);
		}

		private IHeroAction playingAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimationWithObject(
				"ball_playing", ball, 0.3f);
			
			// The ball object is passed along with the animation, unlike the other cat animations.
			return HeroAction.appendWaitTime(action, 8);
		}

		private IHeroAction stretchingAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"stretching", 0.2f);
			
			return HeroAction.appendWaitTime(action, 4);
		}


		private IHeroAction makeCatWetAction(HeroActionParameter parameter)
		{
			return new HeroAction_ImmediateAction(delegate()
			{
				setCatMaterial(materialWetCat);
			});
		}

		private IHeroAction makeCatNormalAction(HeroActionParameter parameter)
		{
			return new HeroAction_ImmediateAction(delegate()
			{
				setCatMaterial(materialNormalCat);
			});
		}

		private IHeroAction makeCatDirtyAction(HeroActionParameter parameter)
		{
			return new HeroAction_ImmediateAction(delegate()
			{
				setCatMaterial(materialDirtyCat);
			});
		}

		/// <summary>
		/// Reads the renderer's material array, puts the same material in every slot and assigns
		/// the array back. A renderer with three slots ends with that one material in all three.
		/// Without a renderer it does nothing.
		/// </summary>
		private void setCatMaterial(Material material)
		{
			if(catRenderer != null){
				var materials = catRenderer.materials;

				for(int index = 0; index < materials.Length; index ++){
					materials[index] = material;
				}

				// The assignment back is needed because changes to the array returned by materials
				// do not reach the renderer until it is set again.
				catRenderer.materials = materials;
			}
		}
    }
}
