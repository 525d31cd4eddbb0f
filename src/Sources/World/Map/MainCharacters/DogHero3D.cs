/*
 * Dog hero with the largest action set here: animations, running, a move to a clicked object,
 * material swaps and a gift box sequence. initSupportedActions maps action names to factories,
 * links the food bowl and dog house click categories to actions with reaction, and marks four
 * actions with selfPerforming. The box actions share lastBox: BoxShow places a new box at the
 * dog's position, BoxJumpOut opens it and moves the dog through a jump, and BoxHide removes it. So
 * BoxShow must come first for the box to open.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.World.Map.Walking;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Viewer;
using Sources.World.Map.MainCharacters.Dog;

namespace Sources.World.Map.MainCharacters
{
    public class DogHero3D : Hero3D
    {
		public GameObject giftBox;
		public SkinnedMeshRenderer dogRenerer;
		public Material materialSleepDog;
		public Material materialNormalDog;

		private const string Action_Eat = "Eat";
		private const string Action_JumpFromBox = "Jump";
		private const string Action_Run = "Run";
		private const string Action_StartRunning = "StartRunning";
		private const string Action_RunTo = "RunTo";
		private const string Action_BoxShow = "BoxShow";
		private const string Action_Bark = "Bark";
		private const string Action_BoxJumpOut = "BoxJumpOut";
		private const string Action_BoxHide = "BoxHide";
		private const string Action_CircusTrick = "CircusTrick";
		private const string Action_Sit = "Sit";
		private const string Action_Scratch = "Scratch";
		private const string Action_Sleep = "Sleep";
		private const string Action_MakeSleep = "MakeSleep";
		private const string Action_MakeNormal = "MakeNormal";

		private const float RUN_SPEED = 1.3f;
		private const float DOG_JUMP_DURATION = 1f;

		/// <summary>
		/// Kept out of serialization; it holds only the box made at run time by showBox.
		/// </summary>
		[System.NonSerialized]
		public DogBox lastBox;

		protected override void initSupportedActions()
		{
			action(Action_JumpFromBox, jumpFromBoxAction, HeroActionType.NoRequirements);
			action(Action_Eat, eatAction, HeroActionType.NoRequirements);
			action(Action_StartRunning, startRunningAction, HeroActionType.NoRequirements);
			action(Action_Run, runAction, HeroActionType.NoRequirements);
			// The only action that needs a world object, because runToAction reads
			// parameter.interactionWith.
			action(Action_RunTo, runToAction, HeroActionType.WorldObjectRequired);
			action(Action_BoxShow, boxShowAction, HeroActionType.NoRequirements);
			action(Action_BoxHide, boxHideAction, HeroActionType.NoRequirements);
			action(Action_BoxJumpOut, boxJumpOutAction, HeroActionType.NoRequirements);
			action(Action_Bark, barkAction, HeroActionType.NoRequirements);

			action(Action_CircusTrick, circusTrickAction, HeroActionType.NoRequirements);
			action(Action_Sit, sitAction, HeroActionType.NoRequirements);
			action(Action_Scratch, scratchAction, HeroActionType.NoRequirements);
			action(Action_Sleep, sleepAction, HeroActionType.NoRequirements);
			action(Action_MakeNormal, makeDogNormalAction, HeroActionType.NoRequirements);
			action(Action_MakeSleep, makeDogSleepAction, HeroActionType.NoRequirements);

			// A click on a dog food bowl leads to Eat, and a click on a dog house leads to RunTo.
			reaction(ClickActionCategory.DogFoodBowl, Action_Eat);
			reaction(ClickActionCategory.DogHouse, Action_RunTo);

			selfPerforming(Action_Sit);
			selfPerforming(Action_Scratch);
			selfPerforming(Action_Bark);
			selfPerforming(Action_Run);
	    }

		/// <summary>
		/// Builds a new walk action each time, so running actions never share state; it uses the
		/// "run" animation at speed 1.3.
		/// </summary>
		private HeroAction_CustomWalkAnimation getRunAction()
		{
			return new HeroAction_CustomWalkAnimation() {
				animationName = "run",
				speed = RUN_SPEED
			};
		}

		private IHeroAction startRunningAction(HeroActionParameter parameter)
		{
			return getRunAction();
		}

		/// <summary>
		/// The same run animation as StartRunning, but with planWalking set and a 4 second wait
		/// added.
		/// </summary>
		private IHeroAction runAction(HeroActionParameter parameter)
		{
			HeroAction_CustomWalkAnimation action = getRunAction();

			action.planWalking = true;

			return HeroAction.appendWaitTime(action, 4);
		}

		private IHeroAction makeDogSleepAction(HeroActionParameter parameter)
		{
			return new HeroAction_ImmediateAction(delegate()
			{
				setDogMaterial(materialSleepDog);
			});
		}

		private IHeroAction makeDogNormalAction(HeroActionParameter parameter)
		{
			return new HeroAction_ImmediateAction(delegate()
			{
				setDogMaterial(materialNormalDog);
			});
		}

		/// <summary>
		/// No wait is appended, unlike the other timed animations.
		/// </summary>
		private IHeroAction sleepAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"sleep", 0.1f);
			
			return action;
		}

		private IHeroAction scratchAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"scratch", 0.2f);
			
			return HeroAction.appendWaitTime(action, 5.1f);
		}

		private IHeroAction sitAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"sit", 0.1f);
			
			return HeroAction.appendWaitTime(action, 2.6f);
		}

		private IHeroAction circusTrickAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"circus_trick", 0.2f);
			
			return HeroAction.appendWaitTime(action, 4);
		}

		private IHeroAction boxShowAction(HeroActionParameter parameter)
		{
			IHeroAction boxAction = new HeroAction_ImmediateAction(showBox);
			return boxAction;
		}

		/// <summary>
		/// Steps run in list order. The box opens (if there is one), and after 1 second the jump
		/// animation starts and a DogJumpAnimation moves the dog for another second. After 2
		/// seconds a play-animation step with a null name and 0 ends the list.
		/// </summary>
		private IHeroAction boxJumpOutAction(HeroActionParameter parameter)
		{
			IHeroAction jumpAction = new HeroAction_List(
				new List<IHeroAction>(){
					new HeroAction_ImmediateAction(startBoxAnimation),
					new HeroAction_Wait(DOG_JUMP_DURATION),
					new HeroAction_PlayAnimation("jump", 0.1f),
					new HeroAction_ImmediateAction(showDogJump),
					new HeroAction_Wait(2),
					new HeroAction_PlayAnimation(null, 0f)
				});

			return jumpAction;
		}

		private IHeroAction boxHideAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_ImmediateAction(destroyBox);
			return action;
		}

		private IHeroAction eatAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"eat", 0.1f);
			
			return HeroAction.appendWaitTime(action, 4.8f);
		}

		private IHeroAction barkAction(HeroActionParameter parameter)
		{
			IHeroAction action = new HeroAction_PlayAnimation(
				"bark", 0.1f);
			
			return HeroAction.appendWaitTime(action, 1.6f);
		}

		/// <summary>
		/// Plays the jump animation only, without moving the dog; the list holds one step, and 3.2
		/// seconds of wait are added.
		/// </summary>
		private IHeroAction jumpFromBoxAction(HeroActionParameter parameter)
		{
			IHeroAction action;

			action = new HeroAction_List(
				new List<IHeroAction>(){
					new HeroAction_PlayAnimation("jump", 0.1f)
				});

			return HeroAction.appendWaitTime(action, 3.2f);
		}

		/// <summary>
		/// Moves to the clicked object's transform with WalkTargetAction.FaceTarget and true, then
		/// waits 1 second.
		/// </summary>
		private IHeroAction runToAction(HeroActionParameter parameter)
		{
			IHeroAction action;

			action = new HeroAction_List(
				new List<IHeroAction>(){
					new HeroAction_MoveTo(parameter.interactionWith.objectTransform, WalkTargetAction.FaceTarget, true)
				});

			return HeroAction.appendWaitTime(action, 1);
		}

		private void startBoxAnimation()
		{
			if(lastBox != null){
				lastBox.startAnimation();
			}
		}

		private void showDogJump()
		{
			// AddMissingComponent is used so that a second jump reuses the component already on
			// the object; startAnimation then takes new start and target points from the dog's
			// current position.
			var jump = gameObject.AddMissingComponent<DogJumpAnimation>();

			jump.startAnimation(this, DOG_JUMP_DURATION);
		}

		private void showBox()
		{
			// Any earlier box is removed first, so at most one box made by this dog exists at a
			// time.
			destroyBox();

			lastBox = Object.Instantiate(giftBox, transform.parent).GetComponent<DogBox>();

			// The prefab may lack a DogBox component; then lastBox stays null and the box is not
			// placed at the dog's position.
			if(lastBox != null){
				lastBox.isoTr.Position = walkContorller.isoTr.Position;
			}
		}

		/// <summary>
		/// Clears lastBox after destroying it, so a second call or a later startBoxAnimation does
		/// nothing.
		/// </summary>
		public void destroyBox()
		{
			if(lastBox != null){
				GameObject.Destroy(lastBox.gameObject);
				lastBox = null;
			}
		}

		/// <summary>
		/// Puts one material in every slot and assigns the array back to the renderer, as the cat's
		/// material swap does; without a renderer it does nothing.
		/// </summary>
		private void setDogMaterial(Material material)
		{
			if(dogRenerer != null){
				var materials = dogRenerer.materials;

				for(int index = 0; index < materials.Length; index ++){
					materials[index] = material;
				}

				dogRenerer.materials = materials;
			}
		}
    }
}
