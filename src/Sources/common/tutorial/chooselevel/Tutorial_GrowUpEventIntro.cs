/*
 * Shows a single hint on the level-choice map that points at the grow-up event building and ends
 * when that building or skip is tapped. createTutorial wraps it in a runner whose check always
 * passes; the run starts on the next frame, freezes the map heroes, blocks all GUI colliders,
 * prepares the scene with a zoom level, pans the camera to the building and places an arrow over
 * it. onTutorialFinish undoes each of these steps and then calls the callback.
 */
using UnityEngine;
using Sources.Platform;
using Sources;
using Sources.Economics.DailyBonus;
using Sources.common;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.TaskPopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.common.tutorial;
using Sources.common.tutorial.chooselevel;
using Sources.Builder.Tutorials;
using Sources.World.Map.MainCharacters;

namespace Sources.common.tutorial.chooselevel
{
	public class Tutorial_GrowUpEventIntro
	{
		private ChooseLevelScene scene;
		private Sources.World.Map.Isometry.IsoInput input;
		private GrowUpEventBuilding building;
		private Tutorial tutorial;
		private BlockGUI blockGUI;
		private CallbackVoid callback;
		/// <summary>
		/// Arrow offset above the building's screen point; the Vector3 (0,150,0) becomes (0,150).
		/// </summary>
		private readonly Vector2 MOVE_ARROW = (Vector2)new Vector3(0, 150);
		private const float ZOOM_LEVEL = 0.3f;

		private void start()
		{
			input = scene.worldRenderer.input;
			building = BuilderTutorialUtilities.getBuildingByType<GrowUpEventBuilding>(scene.worldRenderer);

			this.startTutorial();
		}

		private static void startTutorial(ChooseLevelScene scene, CallbackVoid callback)
		{
			Tutorial_GrowUpEventIntro new_tutorial = new Tutorial_GrowUpEventIntro();
			new_tutorial.scene = scene;
			new_tutorial.callback = callback;
			EachSecond.onNextFrame(new_tutorial.start);
		}

		private static bool isTimeForTutorial()
		{
			return true;
		}

		private void startTutorial() // step 1
		{
			scene.onDialogStarted();
			WorldHerosController.isTurnedOff = true;
			// No ignoreLayer call follows: every GUI collider stays off, and the building is
			// handled through its own click signal.
			blockGUI = new BlockGUI(scene.gameObject);
			BuilderTutorialUtilities.prepareSceneForTutorialStart(scene, ZOOM_LEVEL);
			bool instantMove = false;
			// With instantMove false the camera is not snapped to the target.
			input.setCameraPosition(getCameraPosition(), instantMove);
			var config = new TutorialConfig()
			{
				hintPosition = TutorialHintPosition.Bottom,
				textBlockDesign = TutorialTextBlockDesign.NoContinueButton,
				tutorialArrow = new TutorialArrowConfig()
				{
					arrowAngle = 90f,
					arrowSize = 115,
					arrowPosition = Vector2.zero,
				}
			};
			tutorial = Tutorial.createWithConfig(scene, scene.worldRenderer.prefabBuilderTutorial, config);
			tutorial.signalSkipTutorialClick.AddListener(this.onTutorialFinish);
			tutorial.tutorialText = Translation._("Friend, tap the level to help the animal");
			highlightBuilding();
			building.signalOnClick.AddListener(this.onTutorialFinish);
		}

		private void clearOverlays()
		{
			if (tutorial != null)
			{
				tutorial.hide();
				tutorial = null;
			}
			if (blockGUI != null)
			{
				blockGUI.unblockGUI();
				blockGUI = null;
			}
		}

		private void removeListeners()
		{
			tutorial.signalSkipTutorialClick.RemoveListener(onTutorialFinish);
			building.signalOnClick.RemoveListener(onTutorialFinish);
		}

		private void onTutorialFinish()
		{
			// The null check makes a second finish call, for example skip and building click both
			// firing, do nothing.
			if (scene != null)
			{
				scene.onDialogFinished();
				WorldHerosController.isTurnedOff = false;
				BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
				// Listeners are removed before clearOverlays, which nulls the tutorial that
				// removeListeners reads.
				removeListeners();
				this.clearOverlays();
				scene = null;
				if (callback != null)
				{
					callback();
				}
			}
		}
		
		/// Position of a building on a tutorial overlay's coordinate space
		private Vector2 getBuildingOnScreenPosition()
		{
			var onScreenPos = BuilderTutorialUtilities.convertMapToScreenCoordinates(building.transform, input, this.tutorial.transform);
			return onScreenPos;
		}

		private void highlightBuilding()
		{
			// Must run after the tutorial exists, since the conversion targets its transform.
			Vector2 anchorPosition = getBuildingOnScreenPosition();
			this.setTutorialArrowPosition(anchorPosition + MOVE_ARROW);
		}

		private void setTutorialArrowPosition(Vector2 pos)
		{
			var tutorial_arrow_tr = this.tutorial.content.tutorialArrow.transform;
			tutorial_arrow_tr.localPosition = pos;
			tutorial_arrow_tr.gameObject.SetActive(true);
		}

		private Vector2 getCameraPosition()
		{
			Vector2 result = building.gameObject.transform.position;
			// Camera target is the building's world position with y scaled by 0.9, e.g. (10, 20)
			// gives (10, 18).
			result.y *= 0.9f;
			return result;
		}

		public static ChooseTutorialRunner createTutorial()
		{
			return new ChooseTutorialRunner(
				delegate(ChooseLevelScene scene, CallbackVoid callback)
				{
					startTutorial(scene, callback);
				},
				delegate(int next_level_id)
				{
					return isTimeForTutorial();
				}
			);
		}
	}
}
