/*
 * Mini-route step for the level-choice scene that starts the grow-up event when the manager allows
 * it, plays an intro task animation followed by a tutorial, and sets up the event building, whose
 * click opens the animal event popup. On any other scene it only calls the callback. When the
 * event starts here, the callback is handed down the intro chain instead of being called at the
 * end, so the next route step waits for the intro.
 */
using Sources.Builder.Tutorials;
using Sources.PopUps.AnimalEventPopUp;
using Sources.World;
using Sources.World.Tasks;
using UnityEngine;
using Sources.common.tutorial.chooselevel;

namespace Sources.Economics.GrowUpEvent.Routes
{
	public class GrowUpEventRoute
	{
		private const string TASK_INTRO_ID = "special-welcome-growupevent";

		#region MiniRoute

		public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
		{
			ChooseLevelScene chooseLevelScene = scene as ChooseLevelScene;
			if(chooseLevelScene != null) {
				bool canStart = GrowUpEventManager.Instance.canStartGrowUpEvent();
				if(canStart) {
					GrowUpEventManager.Instance.startGrowUpEvent();
					showGrowUpEventIntro(chooseLevelScene, callback);
				}
					
				// Read after the possible start call, so the building view and event display are
				// set from the state that follows it.
				bool isGrowUpEventNow = GrowUpEventManager.Instance.isGrowUpEventNow();
				
				initNest(chooseLevelScene, isGrowUpEventNow);

				if(isGrowUpEventNow) {
					chooseLevelScene.showGrowUpEvent();
				}

				//Вызов колбэка выполнится после завершения ивент пп
				if(!canStart) {
					callback();
				}
			}
			else {
				callback();
			}
		}
		#endregion
		#region Intro

		private static void showGrowUpEventIntro(ChooseLevelScene scene, CallbackVoid callback)
		{
			// The scene is flagged before the success check, so it is set whether or not the
			// animation succeeded; on failure the route still continues through the callback.
			TaskManager.Instance.startCustomTaskAnimation(TASK_INTRO_ID, success => {
					if(scene != null) {
						scene.noNextTaskPopUp = true;
					}

					if(success) {
						showTutorial(scene, callback);
					}
					else {
						callback();
						Debug.LogError("Custom task wasn't done");
					}
				}
			);
		}

		private static void showTutorial(ChooseLevelScene scene, CallbackVoid callback)
		{
			ChooseTutorialRunner runner = Tutorial_GrowUpEventIntro.createTutorial();
			runner.startTutorial(scene, callback);
		}
		#endregion

		#region Nest

		private static void initNest(ChooseLevelScene scene, bool isGrowUpEventNow)
		{
			GrowUpEventBuilding building = BuilderTutorialUtilities.getBuildingByType<GrowUpEventBuilding>(scene.worldRenderer);
			building.changeView(isGrowUpEventNow);

			if(isGrowUpEventNow) {
				// The click listener is attached only while the event runs; outside it the
				// building only switches its view.
				building.signalOnClick.AddListener(() => openAnimalPopUp(scene));
			}
		}

		private static void openAnimalPopUp(ChooseLevelScene scene)
		{
			AnimalEventPopUp.createPopUp(scene, popup => 
				popup.signalOnPlayClick.AddListener(() => onAnimalPopUpClick(scene))
			);
		}

		private static void onAnimalPopUpClick(ChooseLevelScene scene)
		{
			// The popup's play click can arrive later, so the scene is checked before use.
			if(scene != null) {
				scene.onAnimalEventPopUpClick();
			}
		}
		#endregion
	}
}
