/*
 * Walks the player through speeding up a growing field on the active ChooseLevelScene. The start
 * coroutine sets FieldSpeedUpWidget into tutorial mode, hooks speed-up clicks and every visible
 * field, blocks the GUI and limits clicks to the highlighted field. It then pans to field 0, shows
 * the hint and points the arrow at the first field whose phase is not None. Either a speed-up
 * click or the highlighted field reaching Finished triggers a single
 * FieldsManager.tutorialSpeedUpAllFields call and success. finishTutorial reports once and
 * restores the widget's static state.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Rendering;
using Sources.World.Map.Buildings.UI.FieldSpeedUp;

namespace Sources.Builder.Tutorials
{

	public class BuilderTutorial_FieldSpeedUp
	{
		readonly Vector2 GIRL_POSITION = new Vector2(-340, 180);
		readonly Vector3 FOCUS_CAMERA_MOVE = new Vector3(0.3f, 0.3f, 0);
		readonly Vector2 MOVE_ARROW = (Vector2)new Vector3(-10, -10);

		const int FOCUS_ON_FIELD_ID = 0;
		const float ZOOM_LEVEL = 0.7f;

		BlockGUI blockGUI;
		Tutorial tutorial;

		ChooseLevelScene scene;
		CallbackSuccess finalCallback;

		Sources.World.Map.Isometry.IsoInput input;

		List<FieldBuilding> fields;
		FieldBuilding highlightedField;
		/// <summary>
		/// Guards tutorialSpeedUpAllFields so it runs once even if a speed-up click and a Finished
		/// change both arrive.
		/// </summary>
		bool isSpeedUpAllMade;

		/// <summary>
		/// No drag deferral here: cleanup and the callback run at once, and only on the first call,
		/// because finalCallback is nulled before use.
		/// </summary>
		void finishTutorial(bool success)
		{
			if (finalCallback != null)
			{
				CallbackSuccess toCall = finalCallback;
				finalCallback = null;

				onTutorialFinish();
				toCall(success);
			}
		}

		void onSuccess()
		{
			finishTutorial(true);
		}

		void onCancel()
		{
			finishTutorial(false);
		}

		void clearOverlays()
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

		void onTutorialStart()
		{
			// Static widget state shared with FieldSpeedUpWidget; onTutorialFinish resets both
			// values.
			FieldSpeedUpWidget.tutorialMode = true;
			FieldSpeedUpWidget.hookOnSpeedUpClick = onSpeedUpClick;

			fields = BuilderTutorialUtilities.getVisibleFields(scene.worldRenderer);

			foreach (FieldBuilding building in fields)
			{
				building.hookOnChange = onBuildingChanged;
			}

			blockGUI = new BlockGUI(scene.gameObject);

			BuilderTutorialUtilities.prepareSceneForTutorialStart(scene, ZOOM_LEVEL);

			// Only the highlighted field accepts clicks, so before any field is highlighted no map
			// click passes.
			input.tutorialAllowClick = isClickAllowed;
		}

		void onTutorialFinish()
		{
			FieldSpeedUpWidget.tutorialMode = false;
			FieldSpeedUpWidget.hookOnSpeedUpClick = null;

			clearOverlays();

			foreach (FieldBuilding building in fields)
			{
				building.hookOnChange = null;
			}

			BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
		}

		bool isFinishedGrowing(FieldBuilding building)
		{
			FieldGrowingPhase phase = building.state.growingPhase;
			if (phase == FieldGrowingPhase.Finished)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Requires the overlay to exist.
		/// </summary>
		void hideTutorialArrow()
		{
			tutorial.content.tutorialArrow.gameObject.SetActive(false);
		}

		/// <summary>
		/// Changes to other fields are ignored. For the highlighted field, the arrow hides while it
		/// is isHighlighted and is placed on it again otherwise. Reaching Finished ends the
		/// tutorial. If the field is Finished and not highlighted, highlightField already triggers
		/// the speed-up, and the call below does nothing because of isSpeedUpAllMade.
		/// </summary>
		void onBuildingChanged(FieldBuilding building)
		{
			if (highlightedField == building) 
			{
				if (building.isHighlighted)
				{
					hideTutorialArrow();
				}
				else
				{
					highlightField(building);
				}
				if (isFinishedGrowing(building))
				{
					speedUpRemainingAndFinishTutorial();
				}
			}
		}

		void speedUpRemainingAndFinishTutorial()
		{
			if (!isSpeedUpAllMade)
			{
				// The flag is set before the speed-up, so a re-entrant call from hooks fired
				// during tutorialSpeedUpAllFields returns at once.
				isSpeedUpAllMade = true;
				FieldsManager.Instance.tutorialSpeedUpAllFields();
				onSuccess();
			}
		}

		void onSpeedUpClick()
		{
			speedUpRemainingAndFinishTutorial();
		}

		bool isClickAllowed(Sources.World.Map.Isometry.IsoTransform tr)
		{
			if (highlightedField != null && highlightedField.parent.objectTransform == tr)
			{
				return true;
			}
			return false;
		}

		void showTutorialMessage()
		{
			TutorialConfig config = new TutorialConfig()
			{
				hintPosition = TutorialHintPosition.Center,

				textBlockDesign = TutorialTextBlockDesign.NoContinueButton,

				tutorialArrow = new TutorialArrowConfig()
				{
					arrowAngle = 90,
					arrowPosition = Vector2.zero,
					arrowSize = 100f,
				}
			};

			tutorial = Tutorial.createWithConfig(scene, scene.worldRenderer.prefabBuilderTutorial, config);

			Transform girlTransform = tutorial.content.girlPrefab.parent.transform;
			Vector3 pos = girlTransform.localPosition;
			pos.x = GIRL_POSITION.x;
			pos.y = GIRL_POSITION.y;
			girlTransform.localPosition = pos;

			tutorial.signalSkipTutorialClick.AddListener(onCancel);
			tutorial.signalContinueTutorialClick.AddListener(onCancel);

			tutorial.content.girl.label.text = Translation._("It will take some time to grow. Let's speed the time up");
			tutorial.content.showTutorialArrow = false;
			tutorial.content.tutorialArrow.gameObject.SetActive(false);
		}

		/// <summary>
		/// Waits two frames after creating the overlay before calling back to place the arrow.
		/// </summary>
		IEnumerator<YieldInstruction> showTutorial(CallbackVoid callback)
		{
			showTutorialMessage();
			yield return null;
			yield return null;
			callback();
		}

		/// <summary>
		/// The camera pan's completion starts the overlay coroutine. A missing field 0 cancels, and
		/// the hooks set by onTutorialStart are undone.
		/// </summary>
		void focusOnFieldAndShowTutorial(CallbackVoid callback)
		{
			FieldBuilding building = BuilderTutorialUtilities.getFieldById(fields, FOCUS_ON_FIELD_ID);
			if (building == null)
			{
				Debug.LogWarning("Can't focus on Field " + FOCUS_ON_FIELD_ID);
				onCancel();
				return;
			}

			input.setCameraPosition(building.parent.screenPosition + FOCUS_CAMERA_MOVE, true, () =>
			{
				scene.StartCoroutine(showTutorial(callback));
			});
		}

		Vector2 getFieldOnScreenPosition(FieldBuilding building)
		{
			Vector2 buildingPosition = BuilderTutorialUtilities.convertMapToScreenCoordinates(
				building.transform,
				input,
				tutorial.transform
			);
			return buildingPosition;
		}

		/// <summary>
		/// A field that is already Finished skips the arrow and ends the tutorial at once, leaving
		/// highlightedField unchanged.
		/// </summary>
		void highlightField(FieldBuilding building)
		{
			if (isFinishedGrowing(building))
			{
				speedUpRemainingAndFinishTutorial();
				return;
			}

			highlightedField = building;

			Vector2 buildingPosition = getFieldOnScreenPosition(building);
			Transform arrow = tutorial.content.tutorialArrow.transform;
			arrow.localPosition = buildingPosition + MOVE_ARROW;
			arrow.gameObject.SetActive(true);
		}

		void highlightNextField()
		{
			// Takes the first field whose phase is not None; with none, the tutorial succeeds
			// without ever showing the arrow.
			List<FieldBuilding> list = BuilderTutorialUtilities.getFieldsNotInState(fields, FieldGrowingPhase.None);
			if (list.Count == 0)
			{
				onSuccess();
				return;
			}

			highlightField(list[0]);
		}

		IEnumerator<YieldInstruction> step1HighlightField()
		{
			// Setup runs in the frame start is called; one frame later the camera pans.
			onTutorialStart();
			yield return null;
			focusOnFieldAndShowTutorial(() => {
				highlightNextField();
			});
		}

		void start()
		{
			input = scene.worldRenderer.input;
			scene.StartCoroutine(step1HighlightField());
		}

		public static void startTutorial(CallbackSuccess callback)
		{
			// Requires the active scene to be a ChooseLevelScene; any other type leaves scene
			// null.
			BuilderTutorial_FieldSpeedUp instance = new BuilderTutorial_FieldSpeedUp();
			instance.scene = GameScene.activeScene as ChooseLevelScene;
			instance.finalCallback = callback;
			instance.start();
		}
	}
}
