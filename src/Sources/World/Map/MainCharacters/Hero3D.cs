/*
 * Drives one character on the map: it keeps a table of named action creators, the click reactions
 * for each object category, a self-performing list and dialog batches per category. Awake records
 * the animator's current layer-0 state as the default and fills the tables once: first Reset and
 * ReturnToTrack, then whatever a subclass adds in initSupportedActions. A world-object click or a
 * call by name turns an action id into an IHeroAction through its creator and runs it as the
 * single active action, and starting one cancels the one before. resetActions brings the animator
 * back to the default state and clears the hook object, temporary speed, audio and walk mode; walk
 * start, hiding and going idle all call it. Zero-length animation plays are queued and started in
 * Update once the animator is out of transition, and the nested Friend class opens playAnimation
 * and addObjectToHook to callers holding an IFriend.
 */
using Sources.World.Map.Entities;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.World.Map.MainCharacters {
    public partial class Hero3D : MonoBehaviour {
		/// <summary>
		/// Source of the animator, audio source, iso transform and walk signals; every animation,
		/// sound and movement call in this class goes through it.
		/// </summary>
		public WalkController walkContorller;
		[System.NonSerialized]
		public WorldRenderer parent;
		/// <summary>
		/// Parent transform for objects spawned by addObjectToHook.
		/// </summary>
		public Transform hookPoint;

		/// <summary>
		/// At most one running action; it is cleared when its completion callback runs or when
		/// cancelActiveAction takes it.
		/// </summary>
		IHeroAction active_action;

		/// <summary>
		/// The spawned instance and the prefab it came from, kept together so that asking again for
		/// the same prefab reuses the instance.
		/// </summary>
		Transform activeObjectInHook;
		GameObject activeObjectInHookSource;

		//default animation state
		int defaultAnimationState;

		//action start stuff
		bool     areSupportedActionsLoaded = false;
		/// <summary>
		/// While true, clicks report failure, canReactToAction returns false and the
		/// self-performing list comes back empty.
		/// </summary>
		bool     shouldBeIdle = false;
		[System.NonSerialized]
		public bool isTemporaryHidden = false;

		/// <summary>
		/// Keyed by action id; registering an id a second time replaces the earlier creator and
		/// type.
		/// </summary>
		readonly Dictionary<string, SupportedAction> supportedActions
			 = new Dictionary<string, SupportedAction>();

		/// <summary>
		/// Duplicate ids are kept, so an id registered twice for a category is twice as likely to
		/// be drawn by the random pick in onWorldObjectClick.
		/// </summary>
		readonly Dictionary<ClickActionCategory, List<string>> supportedReactions
			= new Dictionary<ClickActionCategory, List<string>>();

		readonly Dictionary<ClickActionCategory, string> dialogBatchByReaction
			= new Dictionary<ClickActionCategory, string>();

		//action id
		readonly List<string> selfPerformingAction
			= new List<string>();

		//walking control
		[System.NonSerialized]
		public bool             resetActionsOnWalkStart = true;


		//when to walk
		[System.NonSerialized]
		public WalkMode whenToWalk;

		//friend id
		[System.NonSerialized]
		public string id;
		
		//actions
		const string Action_Reset =             "Reset";
		const string Action_ReturnToTrack =		"ReturnToTrack";

		//animation actions
		bool hasPendingAnimation = false;
		/// <summary>
		/// Hash stored by startPlaying and played by Update.
		/// </summary>
		int  nextAnimationHashId = 0;

		/// <summary>
		/// Seconds, since it is passed to CrossFadeInFixedTime and HeroAction_Wait.
		/// </summary>
		const  float TRANSITION_TIME_TO_DEFAULT_STATE = 0.1f;

		//movement callbacks
		public void hideTemporary() {
			// Resetting before deactivating destroys the hook object and stops audio, so nothing
			// stays attached while hidden.
			if (!isTemporaryHidden) {
				isTemporaryHidden = true;
				resetActions();
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Only reactivates the object; the state cleared by hideTemporary is not restored.
		/// </summary>
		public void cancelTemporaryHidden() {
			if (isTemporaryHidden) {
				isTemporaryHidden = false;
				gameObject.SetActive(true);
			}
		}

		//unity callbacks


		protected virtual void Awake() {
			// Whatever layer-0 state is active at Awake becomes the default that isBusy and
			// resetActions compare against, so the animator must start in its idle state.
			defaultAnimationState = walkContorller.animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			loadSupportedActions();
		}

		/// <summary>
		/// Subclasses register through action, reaction, selfPerforming and dialogBatch here; it
		/// runs after the defaults, so an override may replace Reset or ReturnToTrack.
		/// </summary>
		protected virtual void initSupportedActions() {
			//to be overriden
		}

		void initDefaultActions() {
			action(Action_Reset, resetAction, HeroActionType.NoRequirements);
			action(Action_ReturnToTrack, returnToTrackAction, HeroActionType.NoRequirements);
		}

		/// <summary>
		/// A null animation name makes playAnimation call resetActions instead of playing a state.
		/// </summary>
		IHeroAction resetAction(HeroActionParameter parameter) {
			return new HeroAction_PlayAnimation(null, TRANSITION_TIME_TO_DEFAULT_STATE);
		}

		IHeroAction returnToTrackAction(HeroActionParameter parameter) {
			return new HeroAction_ReturnToTrack();
		}

		protected void action(string actionId, HeroActionCreator fn, HeroActionType actionType) {
			supportedActions[actionId] = new SupportedAction {
				actionCreator = fn,
				type = actionType
			};
		}

		/// <summary>
		/// The list for a category is created on its first reaction.
		/// </summary>
		protected void reaction(ClickActionCategory type, string actionId) {
			List<string> actionsByType = null;

			supportedReactions.TryGetValue(type, out actionsByType);

			if (actionsByType == null) {
				supportedReactions[type] = new List<string> {actionId};
			} else {
				actionsByType.Add(actionId);
			}
		}

		protected void selfPerforming(string actionId) {
			selfPerformingAction.Add(actionId);
		}

		protected void dialogBatch(ClickActionCategory type, string dialogBatchId) {
			dialogBatchByReaction[type] = dialogBatchId;
		}

		/// <summary>
		/// Returns null for a category with no batch registered.
		/// </summary>
		protected string getDialogBatch(ClickActionCategory type) {
			string result = null;
			dialogBatchByReaction.TryGetValue(type, out result);
			return result;
		}

		/// <summary>
		/// A missing object or a missing clickAction both map to ClickActionCategory.None.
		/// </summary>
		protected ClickActionCategory getClickActionType(SerObject mapObject) {
			if (mapObject != null && mapObject.clickAction != null) {
				return mapObject.clickAction.customAnimationAction;
			} else {
				return ClickActionCategory.None;
			}
		}

		void loadSupportedActions() {
			if (!areSupportedActionsLoaded) {
				areSupportedActionsLoaded = true;
				initDefaultActions();
				initSupportedActions();
			}
		}

		/// <summary>
		/// Null destroys the current hook object and returns null; the same prefab again returns
		/// the existing instance; a different prefab destroys the old instance and spawns the new
		/// one. For example A, A, B spawns A once, returns it twice, then replaces it with B.
		/// </summary>
		protected Transform addObjectToHook(GameObject prefab) {
			if (prefab == activeObjectInHookSource) {
				return activeObjectInHook;
			}
			else {
				if (activeObjectInHook != null) {
					Destroy(activeObjectInHook.gameObject);
					activeObjectInHook = null;
					activeObjectInHookSource = null;
				}
				if (prefab != null) {
					activeObjectInHookSource = prefab;

					// Spawned under hookPoint and given a zero local position and identity
					// rotation, so it sits exactly on the hook.
					GameObject   objInHand = Instantiate(prefab, hookPoint);
					activeObjectInHook = objInHand.GetComponent<Transform>();
					activeObjectInHook.localPosition = Vector3.zero;
					activeObjectInHook.localRotation = Quaternion.identity;

					return activeObjectInHook;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// Acts only on a change; entering idle resets actions, leaving idle does nothing else.
		/// </summary>
		public void setShouldBeIdle(bool value) {
			if (shouldBeIdle != value) {
				shouldBeIdle = value;
				if (shouldBeIdle) {
					resetActions();
				}
			}
		}

		/// <summary>
		/// Null resets; a state that is already active is left alone; a positive transition time
		/// cross-fades; zero or less queues the state for Update through startPlaying.
		/// </summary>
		protected virtual void playAnimation(string animationName, float transitionTime) {
			if (animationName == null) {
				resetActions();
			} else {
				int animationHashId = Animator.StringToHash(animationName);
				if (!isStateActive(animationHashId)) {
					if (transitionTime > 0) {
						walkContorller.animator.CrossFadeInFixedTime(animationHashId, transitionTime, 0);
					} else {
						startPlaying(animationHashId);
					}
				}
			}
		}

		//life cycles

		public virtual void onAppear() {

		}

		public void setTemporarySpeed(float tempSpeed) {
			walkContorller.setTemporarySpeed(tempSpeed);
		}

		public void removeTemporarySpeed() {
			setTemporarySpeed(-1);
		}

		/// <summary>
		/// Leaves active_action untouched, so isBusy can stay true afterwards; cancelActiveAction
		/// is what stops a running action.
		/// </summary>
		public void resetActions() {
			// Cross-fades only when needed, so a character already in the default state is not
			// restarted.
			if (!isStateActive(defaultAnimationState)) {
				walkContorller.animator.CrossFadeInFixedTime(defaultAnimationState, TRANSITION_TIME_TO_DEFAULT_STATE, 0);
			}
			whenToWalk = WalkMode.WhenNotBusy;
			removeTemporarySpeed();
			// Passing null destroys any hook object.
			addObjectToHook(null);
			resetActionsOnWalkStart = true;
			// Both stops playback and drops the clip.
			walkContorller.audioSource.Stop();
			walkContorller.audioSource.clip = null;
			// Runs last, so overrides see the state already reset.
			onResetActions();
		}

		protected virtual void onResetActions() {
			//to be overriden
		}

		//public methods
		public void init(string newId)
		{
			// onAppear runs 0.3 seconds later through EachSecond, by which time id has been set;
			// every call to init adds another walk-start listener.
			EachSecond.waitSeconds(0.3f, new CallbackVoid(() =>
			{
				onAppear();
			}));
			walkContorller.signalOnWalkStart.AddListener(onWalkStart);
			id = newId;
		}

		void onWalkStart() {
			// Actions that set resetActionsOnWalkStart to false keep their state while the hero
			// walks.
			if (resetActionsOnWalkStart) {
				resetActions();
			}
		}

		/// <summary>
		/// An unknown dialog id reports false; a null dialog from getDialog is reported as false by
		/// showOneDialogNearMe.
		/// </summary>
		public void showDialogNearMe(string dialog_id, CallbackSuccess callback = null) {
			ShortPhraseList phrase = ShortPhrasesHolder.Instance.getDialogs(dialog_id);
			if (phrase != null) {
				showOneDialogNearMe(phrase.getDialog(), callback);
			} else if (callback != null) {
				callback(false);
			}
		}

		public void showOneDialogNearMe(Sources.World.Dialogs.Entities.SerDialog dialog, CallbackSuccess callback = null) {
			if (dialog == null) {
				if (callback != null) {
					callback(false);
				}
			} else {
				// The dialog is anchored to the iso transform; parent is not serialized, so it
				// must be assigned before this runs.
				parent.actionViewer.floatingDialogViewer.startDialog(dialog, walkContorller.isoTr, (success) => {
					if (callback != null) callback(success);
				});		
			}
		}

		public void centerCameraOnMe() {
			parent.input.centerCameraOn(walkContorller.isoTr);
		}

		public void rotateToFaceCamera() {
			walkContorller.rotateToFaceCamera();
		}

		/// <summary>
		/// Compares layer 0's current full-path hash; during a cross-fade this is still the source
		/// state.
		/// </summary>
		bool isStateActive(int state_id) {
			return walkContorller.animator.GetCurrentAnimatorStateInfo(0).fullPathHash == state_id;
		}

		//public methods

		List<string> getReactionsAbleToPerform(SerObject obj, ClickActionCategory objectType) {
			// NoRequirements reactions are always offered; WorldObjectRequired ones only when an
			// object is given and its nearest walk-graph point lies under 1 unit from its
			// position, so 0.6 qualifies and 1.0 does not. Other action types are never offered,
			// and each reaction id must be registered with action or the dictionary lookup throws.
			List<string> actions = new List<string>();

			List<string> typeActions = null;
			supportedReactions.TryGetValue(objectType, out typeActions);

			if (typeActions != null) {
				List<string> needToMoveActions = new List<string>();

				foreach (string actionId in typeActions) {
					SupportedAction action = supportedActions[actionId];
					if (action.type == HeroActionType.NoRequirements) {
						actions.Add(actionId);
					}
					else if (action.type == HeroActionType.WorldObjectRequired) {
						needToMoveActions.Add(actionId);
					}
				}

				//adding move to object and reaction 
				if (needToMoveActions.Count > 0 && obj != null) {
					GraphPoint nearest = walkContorller.getNearestPointCoordinates(obj);
					if (nearest != null) {
						float dist_to_near = Vector3.Distance(obj.position, nearest.point);
						if (dist_to_near < 1) {
							actions.AddRange(needToMoveActions);
						}
					} 
				}
			}

			return actions;
		}

		public void onWorldObjectClick(SerObject obj, ClickActionCategory objectType, CallbackSuccess callback = null) {
			if (shouldBeIdle) {
				if (callback != null) callback(false);
			} else {

				// Only resets the pose and state; the running action itself is cancelled by
				// runHeroAction.
				if (isBusy()) {
					resetActions();
				}

				List<string> actions = getReactionsAbleToPerform(obj, objectType);
				if (actions == null || actions.Count == 0) {
					if (callback != null) callback(false);
				} else {
					
					// One eligible reaction is chosen at random on each click.
					string action = URandom.getArrayRandomElement(actions);
					HeroActionParameter parameter = new HeroActionParameter {
						interactionWith = obj
					};

					runHeroActionByName(action, parameter, (result) => {
						if (callback != null) {
							if (result == IHeroAction.Result.Failed) {
								Debug.Log($"Click Action {action} failed for hero {id}");
							}
							// Only Success reports true; Failed is logged and Canceled reports
							// false without a log.
							callback(result == IHeroAction.Result.Success);
						}
					});
				}
			}
		}

		public void onSelfAction(string action, CallbackSuccess callback = null) {
			// No object is passed, so WorldObjectRequired actions always fail here.
			HeroActionParameter parameter = new HeroActionParameter {
				interactionWith = null
			};

			runHeroActionByName(action, parameter, (result) => {
				if (callback != null) {
					callback(result == IHeroAction.Result.Success);
				}
			});
		}


		/// <summary>
		/// The previous action is cancelled before the new one is stored, and the hero is set on
		/// the action before start so the action can drive it.
		/// </summary>
		public void runHeroAction(IHeroAction action, IHeroAction.Callback callback = null) {
			if (active_action != null) {
				cancelActiveAction();
			}
			active_action = action;
			active_action.setTargetHero(this);
			active_action.start((result) => {
				active_action = null;
				if (callback != null) {
					callback(result);
				}
			});
		}

		/// <summary>
		/// The callback is invoked directly, so it must not be null; a null id, unknown id or
		/// missing required object report Failed, and a creator returning null reports Canceled.
		/// </summary>
		public void runHeroActionByName(string actionId, HeroActionParameter parameter, IHeroAction.Callback callback, bool debug = false) {
			if (actionId == null) {
				Debug.LogWarning("Starting action which is NULL. Please fix");
				callback(IHeroAction.Result.Failed);
				return;
			}

			SupportedAction action = null;
			supportedActions.TryGetValue(actionId, out action);

			if (action == null) {
				Debug.LogWarning($"The action {actionId} is missing for hero {gameObject.name}", gameObject);
				callback(IHeroAction.Result.Failed);
			}
			else if (action.type == HeroActionType.WorldObjectRequired && parameter.interactionWith == null) {
				Debug.LogWarning($"The action {actionId} do not have object to interact with. Hero: {gameObject.name}", gameObject);
				callback(IHeroAction.Result.Failed);
			}
			else {
				IHeroAction newAction = action.actionCreator(parameter);

				if (debug) {
					List<IHeroAction> debugActions = new List<IHeroAction>();
					// In debug mode the action is run after a 0.1 second wait inside a
					// HeroAction_List.
					debugActions.Add(new HeroAction_Wait(TRANSITION_TIME_TO_DEFAULT_STATE));
					debugActions.Add(newAction);
					newAction = new HeroAction_List(debugActions);
				}

				if (newAction != null) {
					runHeroAction(newAction, callback);
				} else {
					callback(IHeroAction.Result.Canceled);
				}
			}
		}


		/// <summary>
		/// Busy means either the animator is out of its default state or an action is still
		/// running.
		/// </summary>
		public bool isBusy() {
			if (!isStateActive(defaultAnimationState)) {
				return true;
			}
			return active_action != null;		
		}

		public bool isWalking() {
			return walkContorller.isWalking();
		}

		public bool isShouldBeIdle() {
			return shouldBeIdle;
		}

		/// <summary>
		/// Walking is always cancelled, even with no action; the field is cleared before cancel so
		/// code run from cancel sees no active action.
		/// </summary>
		public void cancelActiveAction() {
			walkContorller.cancelCurrentWalking();
			if (active_action != null) {
				IHeroAction action = active_action;
				active_action = null;
				action.cancel();
			}
		}

		public bool canReactToAction(ClickActionCategory action) {
			if (shouldBeIdle) {
				return false;
			} else {
				return supportedReactions.ContainsKey(action);
			}
		}

		public List<string> getSelfPerformingActions() {
			if (shouldBeIdle) {
				return new List<string>();
			} else {
				// Returns the internal list itself, not a copy.
				return selfPerformingAction;
			}
		}

		void startPlaying(int hashId) {
			hasPendingAnimation = true;
			nextAnimationHashId = hashId;
		}

		/*Внимание, в глубокой тайне аниматоры возвращают значение локация/ротация/скейла неправильным объектам, в итоге объекты оказываются не там где задумано и игрок видит неправильную конфигурацию.
		 * Фикс - запускать аниматоры вручную, когда понадобится.
		 * */
		void Update() {
			// A queued state is held until layer 0 has finished any transition.
			if (!walkContorller.animator.IsInTransition(0) && hasPendingAnimation) {
				hasPendingAnimation = false;

				walkContorller.animator.Play(nextAnimationHashId);
			}
		}

		/// <summary>
		/// Each call does nothing, or returns null, when the IFriend argument is null.
		/// </summary>
		public static class Friend {
			public static void playAnimation(IFriend parent, Hero3D hero, string animationName, float transitionTime) {
				if (parent != null) hero.playAnimation(animationName, transitionTime);
			}

			public static Transform addObjectToHook(IFriend parent, Hero3D hero, GameObject prefab) {
				return parent == null? null : hero.addObjectToHook(prefab);
			}

		}

		/// <summary>
		/// Pairs an action creator with the requirement type checked before it runs.
		/// </summary>
		public class SupportedAction {
			public HeroActionCreator actionCreator;
			public HeroActionType type;
		}
	}
}
