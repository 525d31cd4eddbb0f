/*
 * Builds the Alice hero's set of actions. Each action name is bound to a factory method that
 * returns an IHeroAction. Most factories play an animation, sometimes with a held prop, then add a
 * fixed wait or a dialog-or-wait step. initSupportedActions registers these factories, maps click
 * categories to actions and dialog batches, and picks the actions the hero may start on her own.
 * onAppear runs a welcome sequence once per session, hooks the dialog start and finish signals,
 * and finds the bicycle state group that onBicycleRideStart hides and onResetActions shows again.
 * The bicycle variant comes from the serverId of completed task 22, and the material actions
 * overwrite every material slot on the girl's renderer.
 */
using System;
using System.Collections.Generic;
using Sources.World.Dialogs;
using Sources.World.Dialogs.Viewer;
using Sources.World.Tasks;
using Sources.World.Tasks.Viewer;
using Sources.World.Map.Entities;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.MainCharacters.Alice;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters {
	public class AliceHero3D : Hero3D {
		/// <summary>
		/// Id of the state group fetched in onAppear through parent.getStateGroup; that group is
		/// hidden while riding and shown again on reset.
		/// </summary>
		private const string GROUP_ID_BICYCLE = "loc2-fair-bicycle";

		/// <summary>
		/// Props handed to the animation actions below; each factory method uses one fixed prop,
		/// and a prop field left unassigned is passed along as is.
		/// </summary>
		public GameObject broom;
		public GameObject wateringCan;
		public GameObject book;
		public GameObject tablet;
		public GameObject monopod;
		public GameObject clothes;
		public GameObject paintRoller;
		/// <summary>
		/// Only one of the four bicycle variants is used at a time, selected in getBicyclePrefab
		/// from the serverId of a completed task.
		/// </summary>
		public GameObject bicycleRed;
		public GameObject bicycleBlue;
		public GameObject bicycleWhite;
		public GameObject bicyclePinkBlue;
		public GameObject rake;
		public GameObject phone;
		public GameObject candy;
		public GameObject coins;
		public GameObject fork;
		public GameObject shovel;
		public GameObject unicorn;

		/// <summary>
		/// Action keys; the same string links a factory registered through action() to its uses in
		/// reaction() and selfPerforming().
		/// </summary>
		private const string Action_Sweeping               = "Sweeping";
		private const string Action_Watering               = "Watering";
		private const string Action_StartWatering          = "StartWatering";
		private const string Action_Sitting                = "Sitting";
		private const string Action_StartSittingIdle       = "StartSittingIdle";
		private const string Action_Reading                = "Reading";
		private const string Action_Selfie                 = "Selfie";
		private const string Action_GoTalk                 = "GoTalk";
		private const string Action_ScareCrows             = "ScareCrows";
		private const string Action_FallInPool             = "FallInPool";
		private const string Action_AfterFallInPool        = "AfterFallInPool";
		private const string Action_Bicycling              = "Bicycling";
		private const string Action_BicyclingStart         = "BicyclingStart";
		private const string Action_ChooseClothes          = "ChooseClothes";
		private const string Action_BeHappy                = "BeHappy";
		private const string Action_Painting               = "Painting";
		private const string Action_MakeWet                = "MakeWet";
		private const string Action_MakeNormal             = "MakeNormal";
		private const string Action_MakePijama             = "MakePijama";
		private const string Action_Raking                 = "Raking";
		private const string Action_Phone                  = "Phone";
		private const string Action_CandyCircusTrick       = "CircusTrick";
		private const string Action_Forking                = "Forking";
		private const string Action_CoinsThrowInWell       = "CoinsThrowInWell";
		private const string Action_Thinking               = "Thinking";
		private const string Action_Stretching             = "Stretching";
		private const string Action_StrokingDog            = "StrokingDog";
		private const string Action_StartWalkingWithUnicorn= "StartWalkingWithUnicorn";
		private const string Action_WorkWithShovel         = "WorkWithShovel";
		private const string Action_ProgressPhone          = "ProgressPhone";
		private const string Action_AnimalFeeding          = "AnimalFeeding";
		
		/// <summary>
		/// Short gesture actions, each registered with the same 2-second wait.
		/// </summary>
		private const string Actions_Small_HandsExplain    = "SmallHandsExplain";
		private const string Actions_Small_HandsOnwaist    = "SmallHandsOnwaist";
		private const string Actions_Small_HandsCrossed    = "SmallHandsCrossed";

		/// <summary>
		/// Variant of the sitting action; getRandomSittingSubAction picks one and getSittingDialog
		/// maps it to a dialog batch id.
		/// </summary>
		private enum SittingSubAction {
			Reading,
			Gaming,
			Idle
		}

		/// <summary>
		/// Renderer whose material slots setGirlMaterial overwrites; the three materials below are
		/// applied by the MakeNormal, MakeWet and MakePijama actions.
		/// </summary>
		public SkinnedMeshRenderer girlRenerer;
		public Material            materialWetGirl;
		public Material            materialNormalGirl;
		public Material            materialPijamaGirl;


		/// <summary>
		/// Static, so it is shared by all instances and outlives the hero object; the welcome
		/// sequence runs only on the first onAppear while it is false.
		/// </summary>
		public static bool isWelcomeMade = false;

		/// <summary>
		/// Assigned in onAppear; while it is null or has no groupTransform, onBicycleRideStart and
		/// onResetActions do nothing.
		/// </summary>
		private SerGroup bicycleGroup;
		/// <summary>
		/// Set only when onBicycleRideStart actually deactivated the group, so onResetActions
		/// reactivates only what this class hid.
		/// </summary>
		private bool isBicycleGroupHidden;

		/// <summary>
		/// Order of registration: factories first, then click reactions that refer to their keys,
		/// then self-performing entries, then dialog batches per click category.
		/// </summary>
		protected override void initSupportedActions() {
			action(Action_Sweeping               , sweepingAction     , HeroActionType.NoRequirements);
			action(Action_Watering               , wateringAction     , HeroActionType.WorldObjectRequired);
			action(Action_StartWatering          , startWateringAction, HeroActionType.NoRequirements);
			action(Action_Sitting                , sittingAction      , HeroActionType.WorldObjectRequired);
			action(Action_Reading                , readingAction      , HeroActionType.NoRequirements);
			action(Action_Selfie                 , selfieAction       , HeroActionType.NoRequirements);
			action(Action_GoTalk                 , goAndTalkAction    , HeroActionType.WorldObjectRequired);
			action(Action_ScareCrows             , scareCrowsAction   , HeroActionType.NoRequirements);
			action(Action_FallInPool             , fallInPoolsAction  , HeroActionType.NoRequirements);
			action(Action_AfterFallInPool        , afterFallInPoolAction, HeroActionType.NoRequirements);
			action(Action_Bicycling              , bicyclingAction    , HeroActionType.NoRequirements);
			action(Action_BicyclingStart         , bicyclingStartAction, HeroActionType.NoRequirements);
			action(Action_ChooseClothes          , chooseClothesAction, HeroActionType.NoRequirements);
			action(Action_BeHappy                , beHappyAction      , HeroActionType.NoRequirements);
			action(Action_Painting               , paintingAction     , HeroActionType.NoRequirements);
			action(Action_MakeNormal             , makeGirlNormalAction, HeroActionType.NoRequirements);
			action(Action_MakeWet                , makeGirlWetAction  , HeroActionType.NoRequirements);
			action(Action_MakePijama             , makeGirlPijamaAction , HeroActionType.NoRequirements);
			action(Action_Raking                 , rakingAction       , HeroActionType.NoRequirements);
			action(Action_Phone                  , phoneAction        , HeroActionType.NoRequirements);
			action(Action_CandyCircusTrick       , circusTrickAction  , HeroActionType.NoRequirements);
			action(Action_Forking                , forkingAction      , HeroActionType.NoRequirements);
			action(Action_CoinsThrowInWell       , coinsThrowInWellAction, HeroActionType.NoRequirements);
			action(Action_Thinking               , thinkingAction     , HeroActionType.NoRequirements);
			action(Action_StartSittingIdle       , startSittingIdleAction, HeroActionType.WorldObjectRequired);
			action(Action_Stretching             , stretchingAction     , HeroActionType.NoRequirements);
			action(Action_StrokingDog            , strokingDogAction    , HeroActionType.NoRequirements);
			action(Action_WorkWithShovel         , workWithShovelAction , HeroActionType.NoRequirements);
			action(Action_StartWalkingWithUnicorn, startWalkingWithUnicorn, HeroActionType.NoRequirements);
			action(Action_AnimalFeeding          , animalFeedingAction  , HeroActionType.NoRequirements);
			action(Action_ProgressPhone          , phoneProgressAction  , HeroActionType.NoRequirements);
			
			action(Actions_Small_HandsExplain    , handsExplainAction, HeroActionType.NoRequirements);
			action(Actions_Small_HandsOnwaist    , handsOnwaistAction, HeroActionType.NoRequirements);
			action(Actions_Small_HandsCrossed    , handsCrossedAction, HeroActionType.NoRequirements);

			// Both bench sides and the swing share Action_Sitting; getSittingAction tells them
			// apart later through the object's clickAction.customAnimationAction.
			reaction( ClickActionCategory.Bench_Left       , Action_Sitting );
			reaction( ClickActionCategory.Bench_Right      , Action_Sitting );
			reaction( ClickActionCategory.AliceSwing       , Action_Sitting);
			reaction( ClickActionCategory.Bush             , Action_Watering);
			reaction( ClickActionCategory.Flowers          , Action_Watering);
			reaction( ClickActionCategory.Bicycle          , Action_Bicycling );
			reaction( ClickActionCategory.TreeWithSwing    , Action_GoTalk);
			reaction( ClickActionCategory.Fountain         , Action_GoTalk);
			reaction( ClickActionCategory.MainBuilding     , Action_GoTalk);
			reaction( ClickActionCategory.FairFruits       , Action_GoTalk);
			reaction( ClickActionCategory.WaterSupply      , Action_GoTalk);
			reaction( ClickActionCategory.Scarecrow		   , Action_GoTalk);

			selfPerforming( Action_Phone );
			selfPerforming( Action_Sweeping );
			selfPerforming( Action_Reading );
			selfPerforming( Action_Selfie );
			// Bicycling is offered only when a bicycle prefab resolves, which needs play mode and
			// completed task 22 with a recognised serverId. The check runs once here at
			// registration, so a later unlock does not add the action by itself.
			if (isBicycleUnlocked()) {
				selfPerforming(Action_Bicycling);
			}

			// Dialog batch ids per click category, looked up later through getDialogBatch by
			// goAndTalkAction and wateringAction; benches and the bicycle get no batch here.
			dialogBatch( ClickActionCategory.Bush          , "hero_bushes_trees");
			dialogBatch( ClickActionCategory.Flowers       , "hero_flowers");
			dialogBatch( ClickActionCategory.Fountain      , "hero_fountains");
			dialogBatch( ClickActionCategory.MainBuilding  , "hero_main_house");
			dialogBatch( ClickActionCategory.WaterSupply   , "hero_water_supply");
			dialogBatch( ClickActionCategory.Scarecrow     , "hero_scarecrow");
			dialogBatch( ClickActionCategory.TreeWithSwing , "hero_tree_with_swing");
			dialogBatch( ClickActionCategory.FairFruits    , "hero_fair_fruis");
			dialogBatch( ClickActionCategory.Swing         , "hero_swing");
			dialogBatch( ClickActionCategory.DogHouse      , "dog_all");
			dialogBatch( ClickActionCategory.TurkeyHouse   , "turkey_all");
			dialogBatch( ClickActionCategory.RedBirdHouse  , "redbird_all");
		}

		/// <summary>
		/// Plays animal_feeding, then appendWaitTime holds the action for another 3.5 s before it
		/// counts as finished.
		/// </summary>
		private IHeroAction animalFeedingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("animal_feeding", 0.1f);
			return HeroAction.appendWaitTime(action, 3.5f);
		}
		/// <summary>
		/// Each of the three gesture actions plays its small_hands clip and then waits 2 s.
		/// </summary>
		private IHeroAction handsCrossedAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("small_hands_crossed", 0.1f);
			return HeroAction.appendWaitTime(action, 2f);
		}
		private IHeroAction handsOnwaistAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("small_hands_onwaist", 0.1f);
			return HeroAction.appendWaitTime(action, 2f);
		}
		private IHeroAction handsExplainAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("small_hands_explain", 0.1f);
			return HeroAction.appendWaitTime(action, 2f);
		}
		/// <summary>
		/// Runs three steps in order: phone_start with the phone prop, a 2.7 s pause, then
		/// phone_progress. Unlike phoneAction, no dialog or trailing wait is added.
		/// </summary>
		private IHeroAction phoneProgressAction(HeroActionParameter parameter) {
			List<IHeroAction> actions = new List<IHeroAction>();
			actions.Add(new HeroAction_PlayAnimationWithObject("phone_start", phone, 0f));
			actions.Add(new HeroAction_Wait(2.7f));
			actions.Add(new HeroAction_PlayAnimationWithObject("phone_progress", phone, 0.3f));
			return new HeroAction_List(actions);
		}


		/// <summary>
		/// Shows the bicycle group again only if this class hid it. The flag is cleared first, so a
		/// second reset does nothing.
		/// </summary>
		protected override void onResetActions() {
			if (isBicycleGroupHidden && bicycleGroup != null && bicycleGroup.groupTransform != null) {
				isBicycleGroupHidden = false;
				bicycleGroup.groupTransform.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Hides the bicycle group while the hero rides and records that onResetActions must show
		/// it again; does nothing until onAppear has found the group.
		/// </summary>
		public void onBicycleRideStart() {
			if (bicycleGroup != null && bicycleGroup.groupTransform != null) {
				isBicycleGroupHidden = true;
				bicycleGroup.groupTransform.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Returns a custom walk that uses the walking_with_unicorn clip and carries the unicorn
		/// prop; no wait is appended.
		/// </summary>
		private IHeroAction startWalkingWithUnicorn(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_CustomWalkAnimation {
				animationName = "walking_with_unicorn",
				objectPrefab  = unicorn
			};
			return action;
		}

		/// <summary>
		/// Prop animation followed by a fixed wait; the same pattern repeats in the factories down
		/// to paintingAction, each with its own clip, prop, second argument and wait length.
		/// </summary>
		private IHeroAction workWithShovelAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("work_with_shovel", shovel, 0.2f);
			return HeroAction.appendWaitTime(action, 3.2f);
		}
		
		private IHeroAction strokingDogAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("stroking_dog", unicorn, 0.2f);
			return HeroAction.appendWaitTime(action, 4f);
		}
		
		private IHeroAction stretchingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("stretching", 0.1f);
			return HeroAction.appendWaitTime(action, 4.3f);
		}

		private IHeroAction thinkingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("thinking", 0.3f);
			return HeroAction.appendWaitTime(action, 2.53f);
		}

		private IHeroAction coinsThrowInWellAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("coins_in_well", coins, 0.2f);
			return HeroAction.appendWaitTime(action, 4.17f);
		}

		private IHeroAction forkingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("forking", fork, 0.3f);
			return HeroAction.appendWaitTime(action, 4.7f);
		}

		private IHeroAction circusTrickAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("candy_circus_trick", candy, 0.3f);
			return HeroAction.appendWaitTime(action, 4);
		}

		private IHeroAction rakingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("raking", rake, 0.3f);
			return HeroAction.appendWaitTime(action, 3.2f);
		}

		/// <summary>
		/// The animation is followed by the hero_phoning dialog batch or a wait, decided by
		/// appendDialogOrWaitTime from the numbers passed.
		/// </summary>
		private IHeroAction phoneAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("phone", phone, 0.2f);
			return HeroAction.appendDialogOrWaitTime(action, 6.5f, "hero_phoning", 0.9f, 6.5f);
		}

		private IHeroAction paintingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("painting", paintRoller, 0.3f);
			return HeroAction.appendWaitTime(action, 3.2f);
		}

		private IHeroAction beHappyAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("be_happy", 0.2f);
			return HeroAction.appendWaitTime(action, 2.5f);
		}

		/// <summary>
		/// Passes planWalking true and then adds the hero_bicycle dialog-or-wait step;
		/// bicyclingStartAction passes false and adds nothing.
		/// </summary>
		private IHeroAction bicyclingAction(HeroActionParameter parameter) {
			IHeroAction action = getBicyclintAction(true);
			return HeroAction.appendDialogOrWaitTime(action, 10, "hero_bicycle", 0.8f, 10);
		}

		/// <summary>
		/// The prefab comes from getBicyclePrefab, so the ride uses the variant chosen by completed
		/// task 22.
		/// </summary>
		private IHeroAction getBicyclintAction(bool planWalking) {
			GameObject bicycle = getBicyclePrefab();
			return new HeroAction_DriveBicycle("bicycling", bicycle, planWalking);
		}

		private IHeroAction bicyclingStartAction(HeroActionParameter parameter) {
			return getBicyclintAction(false);
		}

		private IHeroAction chooseClothesAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("choose_clothes", clothes, 0.3f);
			return HeroAction.appendWaitTime(action, 3.2f);
		}

		/// <summary>
		/// fallInPoolsAction and afterFallInPoolAction are separate keys, each with its own clip
		/// and wait, so a caller can chain them with the material actions below.
		/// </summary>
		private IHeroAction fallInPoolsAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("fall_inpool", 0.1f);
			return HeroAction.appendWaitTime(action, 1.6f);
		}

		private IHeroAction afterFallInPoolAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("after_fall_inpool", 0.3f);
			return HeroAction.appendWaitTime(action, 2f);
		}

		private IHeroAction scareCrowsAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimation("scare_crows", 0.2f);
			return HeroAction.appendWaitTime(action, 5.6f);
		}

		private IHeroAction sweepingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("sweeping", broom, 0.3f);
			return HeroAction.appendWaitTime(action, 7.2f);
		}

		/// <summary>
		/// Walks to within 0.7 units of the clicked object while facing it, turns toward its
		/// position, then plays the watering animation with the can. The trailing dialog batch is
		/// the one registered for the object's click category, so for the reactions above that is
		/// hero_bushes_trees or hero_flowers.
		/// </summary>
		private IHeroAction wateringAction(HeroActionParameter parameter) {
			HeroAction_MoveTo moveToAction = new HeroAction_MoveTo(parameter.interactionWith.position, WalkTargetAction.FaceTarget, true);
			moveToAction.distanceToPoint = 0.7f;
			IHeroAction action = new HeroAction_List(new List<IHeroAction> {
				moveToAction,
				new HeroAction_RotateTo(parameter.interactionWith.position),
				new HeroAction_PlayAnimationWithObject("watering", wateringCan, 0.3f)
			});
			return HeroAction.appendDialogOrWaitTime(action, 6, getDialogBatch(getClickActionType(parameter.interactionWith)), 0.8f, 1);
		}

		/// <summary>
		/// Only the watering animation with the can; no walk, wait or dialog.
		/// </summary>
		private IHeroAction startWateringAction(HeroActionParameter parameter) {
			return new HeroAction_PlayAnimationWithObject("watering", wateringCan, 0.2f);
		}

		/// <summary>
		/// Defaults to Bench_Right, Angle270 and offset (-0.1, -0.16, -0.01) when the object has no
		/// clickAction or reports another category. Example: a Bench_Left at (5, 0, 2) gives target
		/// (4.99, -0.16, 1.9) and Angle180.
		/// </summary>
		private IHeroAction getSittingAction(HeroActionParameter parameter, SittingSubAction subAction) {
			WalkTargetAction walkAction = WalkTargetAction.Angle270;
			Vector3 offset = new Vector3(-0.1f, -0.16f, -0.01f);
			SerObject bench = parameter.interactionWith;

			ClickActionCategory sittingType = ClickActionCategory.Bench_Right;
			if (bench.clickAction != null) {
				sittingType = bench.clickAction.customAnimationAction;
			}
			

			if (sittingType == ClickActionCategory.Bench_Left) {
				walkAction = WalkTargetAction.Angle180;
				offset = new Vector3(-0.01f, -0.16f, -0.1f);
			} else if (sittingType == ClickActionCategory.AliceSwing) {
				walkAction = WalkTargetAction.Angle270;
				offset = new Vector3(-0.2f, -0.23f, 0.11f);
			}

			// The same point is used as the walk target and as the final position set on the move
			// action.
			Vector3 goToTarget = bench.position + offset;

			HeroAction_MoveTo moveToAction = new HeroAction_MoveTo(goToTarget, walkAction, true);
			moveToAction.setFinalPosition(goToTarget);

			List<IHeroAction> actionList = new List<IHeroAction>();
			actionList.Add(moveToAction);

			// Reading is the fallback branch, reached for any sub-action that is neither Idle nor
			// Gaming.
			if (subAction == SittingSubAction.Idle) {
				actionList.Add(new HeroAction_PlayAnimation("sitting_idle", 0f));
			} else if (subAction == SittingSubAction.Gaming) {
				actionList.Add(new HeroAction_PlayAnimationWithObject("sitting_gaming", tablet, 0.1f));
			} else {
				actionList.Add(new HeroAction_PlayAnimationWithObject("sitting_reading", book, 0.1f));
			}

			return new HeroAction_List(actionList);
		}

		/// <summary>
		/// Splits UnityEngine.Random.value, which lies in 0..1: below 0.3 gives Idle, 0.3 up to 0.6
		/// gives Gaming, and the rest gives Reading, about 30/30/40 percent. For example, 0.45
		/// gives Gaming.
		/// </summary>
		private SittingSubAction getRandomSittingSubAction() {
			float value = UnityEngine.Random.value;
			if (value < 0.3f) {
				return SittingSubAction.Idle;
			}
			if (value < 0.6f) {
				return SittingSubAction.Gaming;
			}
			return SittingSubAction.Reading;
		}

		/// <summary>
		/// Idle maps to hero_bench, Gaming to hero_play_tablet and Reading to hero_book; any other
		/// value also gets hero_bench.
		/// </summary>
		private string getSittingDialog(SittingSubAction action) {
			if (action == SittingSubAction.Idle) {
				return "hero_bench";
			}
			if (action == SittingSubAction.Gaming) {
				return "hero_play_tablet";
			}
			if (action == SittingSubAction.Reading) {
				return "hero_book";
			}
			return "hero_bench";
		}

		/// <summary>
		/// Always sits idle, with no dialog, wait or return step added.
		/// </summary>
		private IHeroAction startSittingIdleAction(HeroActionParameter parameter) {
			return getSittingAction(parameter, SittingSubAction.Idle);
		}

		/// <summary>
		/// Chooses the sub-action once and uses it for both the animation and the dialog, so the
		/// dialog matches what the hero is doing. appendReturnToTrack wraps the dialog-or-wait
		/// result as the outermost step.
		/// </summary>
		private IHeroAction sittingAction(HeroActionParameter parameter) {
			SittingSubAction subAction = getRandomSittingSubAction();

			IHeroAction action = getSittingAction(parameter, subAction);
			string dialog      = getSittingDialog(subAction);

			return HeroAction.appendReturnToTrack(HeroAction.appendDialogOrWaitTime(action, 12, dialog, 0.8f, 7));
		}

		/// <summary>
		/// readingAction and selfieAction work the same way: a prop animation, then a
		/// dialog-or-wait step with the same numbers and different batch ids.
		/// </summary>
		private IHeroAction readingAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("reading", book, 0.3f);
			return HeroAction.appendDialogOrWaitTime(action, 8, "hero_book", 0.8f, 3);
		}

		private IHeroAction selfieAction(HeroActionParameter parameter) {
			IHeroAction action = new HeroAction_PlayAnimationWithObject("selfie", monopod, 0.3f);
			return HeroAction.appendDialogOrWaitTime(action, 8, "hero_make_selfie", 0.8f, 3);
		}

		/// <summary>
		/// Walks to the object's transform while facing it, then runs the batch for its click
		/// category; when getDialogBatch returns null, the list holds only the walk.
		/// </summary>
		private IHeroAction goAndTalkAction(HeroActionParameter parameter) {
			List<IHeroAction> actionList = new List<IHeroAction>();
			actionList.Add(new HeroAction_MoveTo(parameter.interactionWith.objectTransform, WalkTargetAction.FaceTarget, true));

			string dialogBatch = getDialogBatch(getClickActionType(parameter.interactionWith));
			if(dialogBatch != null) {
				actionList.Add(new HeroAction_DialogBatch(dialogBatch));
			}

			return new HeroAction_List(actionList);
		}

		/// <summary>
		/// Each material action runs at once with no animation and only changes the renderer's
		/// materials.
		/// </summary>
		private IHeroAction makeGirlPijamaAction(HeroActionParameter parameter) {
			return new HeroAction_ImmediateAction(() => {
				setGirlMaterial(materialPijamaGirl);
			});
		}

		private IHeroAction makeGirlWetAction(HeroActionParameter parameter) {
			return new HeroAction_ImmediateAction(() => {
				setGirlMaterial(materialWetGirl);
			});
		}

		private IHeroAction makeGirlNormalAction(HeroActionParameter parameter) {
			return new HeroAction_ImmediateAction(() => {
				setGirlMaterial(materialNormalGirl);
			});
		}

		/// <summary>
		/// The welcome action runs at most once per session because of the static flag. Dialog
		/// listeners are then attached and the bicycle group is fetched, which onBicycleRideStart
		/// and onResetActions depend on.
		/// </summary>
		public override void onAppear() {
			if(!isWelcomeMade) {
				isWelcomeMade = true;
				runHeroAction(getWelcomeAction());
			}
			TasksActionViewer viewer = TasksActionViewer.Instance;
			if(viewer != null) {
				MainDialogViewer dialogViewer = viewer.mainDialogViewer;
				if (dialogViewer != null) {
					dialogViewer.signalOnDialogStarted .AddListener(onDialogStarted);
					dialogViewer.signalOnDialogFinished.AddListener(onDialogFinished);
				}
			}

			bicycleGroup = parent.getStateGroup(GROUP_ID_BICYCLE);
		}

		/// <summary>
		/// When a dialog starts, the current action is cancelled and the hero stays idle; when it
		/// finishes, the action is cancelled again and the idle lock is released.
		/// </summary>
		private void onDialogStarted() {
			cancelActiveAction();
			setShouldBeIdle(true);
		}

		private void onDialogFinished() {
			cancelActiveAction();
			setShouldBeIdle(false);
		}

		/// <summary>
		/// A day id of 1 or lower uses the day-one batch, and a random draw above 0.5 picks the
		/// two-handed greeting. The list faces the camera, greets, runs the dialog and ends with a
		/// step that has a null animation name.
		/// </summary>
		private IHeroAction getWelcomeAction() {
			string welcomeDialogBatch = "hero_welcome";
			if (TaskManager.Instance.getCurrentDayId() <= 1) {
				welcomeDialogBatch = "hero_welcome_day1";
			}
			string animWelcome = "welcome";
			if (UnityEngine.Random.value > 0.5f) {
				animWelcome = "welcome_two_hands";
			}
			return new HeroAction_List(new List<IHeroAction> {
				new HeroAction_RotateToCamera(),
				new HeroAction_PlayAnimation(animWelcome, 0f),
				new HeroAction_DialogBatch(welcomeDialogBatch),
				new HeroAction_PlayAnimation(null, 0f) /* reset to idle anim */
			});
		}

		/// <summary>
		/// Outside play mode this returns false without asking TaskManager, so registration in the
		/// editor never adds bicycling.
		/// </summary>
		private bool isBicycleUnlocked() {
			if(Application.isPlaying) {
				GameObject bicycle = getBicyclePrefab();
				return bicycle != null;
			}
			return false;
		}

		/// <summary>
		/// Reads completed task 22 and maps its serverId to a variant: 11 gives blue, 12 white, 13
		/// red and 14 pink-blue. A missing task or any other serverId gives null.
		/// </summary>
		private GameObject getBicyclePrefab() {
			CompletedTask task = TaskManager.Instance.getCompletedTaskById(22);
			if (task != null) {
				if (task.serverId == 11) {
					return bicycleBlue;
				} 
				if (task.serverId == 14) {
					return bicyclePinkBlue;
				} 
				if (task.serverId == 13) {
					return bicycleRed;
				} 
				if (task.serverId == 12) {
					return bicycleWhite;
				} 
			}
			return null;
		}
		
		/// <summary>
		/// Reads the materials array, puts the same material into every slot and assigns the array
		/// back; the renderer only takes the change after that assignment. Without a renderer
		/// nothing happens.
		/// </summary>
		void setGirlMaterial(Material material) {
			if (girlRenerer != null) {
				var mats = girlRenerer.materials;
				for (int i = 0; i < mats.Length; i++)
					mats[i] = material;
				girlRenerer.materials = mats;
			}
		}

	}
}
