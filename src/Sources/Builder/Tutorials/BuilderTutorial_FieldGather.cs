/*
 * Guides the player through harvesting grown fields on the active ChooseLevelScene. startTutorial
 * builds an instance, and start launches a coroutine. That coroutine installs static hooks on
 * FieldGatherWidget and FieldDraggableIcon and a change hook on every visible field, blocks the
 * GUI and limits map clicks. It then pans the camera to field 0, shows the hint overlay and points
 * the arrow at the first Finished field. Field change callbacks move the arrow on as fields are
 * gathered. When no field is Finished, or on skip, finishTutorial removes the hooks and reports
 * the result once, waiting for any icon drag to end first.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Rendering;
using Sources.World.Map.Buildings.UI;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using Sources.World.Map.Buildings.UI.FieldGather;

namespace Sources.Builder.Tutorials
{

	public class BuilderTutorial_FieldGather
	{
		/// <summary>
		/// Local position of the hint character inside the overlay; only x and y are written, so z
		/// keeps its prefab value.
		/// </summary>
		readonly Vector2 GIRL_POSITION = new Vector2(-340, 180);
		/// <summary>
		/// Added to the focus field's screen position to form the camera target, e.g. (2, 1, 0)
		/// becomes (2.3, 1.3, 0).
		/// </summary>
		readonly Vector3 FOCUS_CAMERA_MOVE = new Vector3(0.3f, 0.3f, 0);
		/// <summary>
		/// Shift from the field's overlay position to the arrow: a field at (120, 40) puts the
		/// arrow at (110, 30).
		/// </summary>
		readonly Vector2 MOVE_ARROW = (Vector2)new Vector3(-10, -10);

		/// <summary>
		/// Field the camera pans to; if getFieldById finds no such field, the tutorial cancels.
		/// </summary>
		const int FOCUS_ON_FIELD_ID = 0;
		const float ZOOM_LEVEL = 0.7f;

		BlockGUI blockGUI;
		Tutorial tutorial;

		ChooseLevelScene scene;
		CallbackSuccess finalCallback;

		Sources.World.Map.Isometry.IsoInput input;
		BuilderTutorialShowDrag tutorialDrag;

		/// <summary>
		/// Fields visible when the tutorial starts; onTutorialFinish unhooks this same list.
		/// </summary>
		List<FieldBuilding> fields;
		/// <summary>
		/// Field the arrow points at; when it leaves the Finished phase the arrow moves to the next
		/// one.
		/// </summary>
		FieldBuilding highlightedField;

		bool isWidgetVisible;
        /// <summary>
        /// Mirrors FieldDraggableIcon's drag state; while true, finishTutorial parks its completion
        /// in callOnDragEnd instead of running it.
        /// </summary>
        bool isDragging;
        CallbackVoid callOnDragEnd;

		/// <summary>
		/// Nulling finalCallback first makes later calls, such as a skip after success, do nothing.
		/// Completion runs onTutorialFinish before the caller's callback, so every hook is gone
		/// when the caller resumes. During a drag, completion is stored and onIconDrag runs it when
		/// the drag ends.
		/// </summary>
		void finishTutorial(bool success)
		{
			if (finalCallback != null)
			{
				CallbackSuccess toCall = finalCallback;
				finalCallback = null;

				CallbackVoid c = delegate
				{
					onTutorialFinish();
					toCall(success);
				};

                if (isDragging) {
                    callOnDragEnd = c;
                } else {
                    c();
                }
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

		/// <summary>
		/// Each overlay is released at most once because its field is nulled right after release.
		/// </summary>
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
			// These hooks are static, so onTutorialFinish has to reset them or they keep pointing
			// at this instance.
			FieldGatherWidget.hookOnWidgetHide = onWidgetHide;
			FieldGatherWidget.hookOnWidgetVisible = onWidgetShow;

			FieldDraggableIcon.hookDragStart = onIconDrag;

			fields = BuilderTutorialUtilities.getVisibleFields(scene.worldRenderer);

			foreach (FieldBuilding building in fields)
			{
                building.hookOnChange = onBuildingChanged;
			}

			blockGUI = new BlockGUI(scene.gameObject);

			BuilderTutorialUtilities.prepareSceneForTutorialStart(scene, ZOOM_LEVEL);

			// From here on, map clicks pass through isClickAllowed, which accepts only Finished
			// fields.
			input.tutorialAllowClick = isClickAllowed;
		}

		void onTutorialFinish()
		{
			FieldGatherWidget.hookOnWidgetHide = null;
			FieldGatherWidget.hookOnWidgetVisible = null;
			FieldDraggableIcon.hookDragStart = null;

			clearOverlays();

			foreach (FieldBuilding building in fields)
			{
				building.hookOnChange = null;
			}

			BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
		}

        /// <summary>
        /// Receives true at drag start and false at drag end; a false call runs any completion
        /// deferred by finishTutorial, clearing it first so it runs once.
        /// </summary>
        void onIconDrag(bool isNewDragging)
        {
            isDragging = isNewDragging;
            if (!isDragging && callOnDragEnd != null)
            {
                CallbackVoid toCall = callOnDragEnd;
                callOnDragEnd = null;
                toCall();
            }
        }

		void onWidgetHide()
		{
			isWidgetVisible = false;

			if (tutorialDrag != null)
			{
				tutorialDrag.stopAnimation();
			}
		}

		void onWidgetShow()
		{
			isWidgetVisible = true;
			refreshDragAnimation();
		}

		/// <summary>
		/// Requires the overlay to exist, since the field's map transform is converted into the
		/// tutorial's local space.
		/// </summary>
		Vector2 getFieldOnScreenPosition(FieldBuilding building)
		{
			Vector2 buildingPosition = BuilderTutorialUtilities.convertMapToScreenCoordinates(
				building.transform,
				input,
				tutorial.transform
			);
			return buildingPosition;
		}

		void highlightField(FieldBuilding building)
		{
			highlightedField = building;

			Vector2 buildingPosition = getFieldOnScreenPosition(building);
			Transform arrow = tutorial.content.tutorialArrow.transform;
			arrow.localPosition = buildingPosition + MOVE_ARROW;
			arrow.gameObject.SetActive(true);

			refreshDragAnimation();
		}

		/// <summary>
		/// The animation plays only while a FieldGatherWidget is the active building UI, is
		/// visible, and a field is highlighted; otherwise any running one stops. It moves the
		/// sprite of the widget's first grid item from that item to the arrow's world position.
		/// </summary>
		void refreshDragAnimation()
		{
			FieldGatherWidget widget = scene.worldRenderer.activeBuildingUI as FieldGatherWidget;
			if (widget == null || highlightedField == null || !isWidgetVisible)
			{
				if (tutorialDrag != null)
				{
					tutorialDrag.stopAnimation();
				}
			}
			else if (tutorialDrag != null)
			{
				Transform icon = widget.scrollView.grid.GetChild(0);
				UI2DSprite sprite = icon.GetComponentInChildren<UI2DSprite>();
				tutorialDrag.setMouseLoad(sprite.sprite2D);
				Vector3 fromPoint = icon.position;
				Vector3 toPoint = tutorial.content.tutorialArrow.transform.position;
				tutorialDrag.startNewAnimation(fromPoint, toPoint);
			}
		}

		/// <summary>
		/// A different field turning isHighlighted takes over the arrow. The highlighted field
		/// leaving Finished, i.e. being gathered, sends the arrow to the next Finished field.
		/// </summary>
		void onBuildingChanged(FieldBuilding building)
		{
			if (highlightedField != building)
			{
				if (building.isHighlighted)
				{
					highlightField(building);
				}
			}
			else if (building.state.growingPhase != FieldGrowingPhase.Finished)
			{
				highlightNextField();
			}
		}

		/// <summary>
		/// Takes the first Finished field in list order; with none left, the arrow is hidden and
		/// the tutorial succeeds.
		/// </summary>
		void highlightNextField()
		{
			List<FieldBuilding> list = BuilderTutorialUtilities.getFieldsInState(fields, FieldGrowingPhase.Finished);
			if (list.Count == 0)
			{
				if (tutorial != null)
				{
					tutorial.content.tutorialArrow.gameObject.SetActive(false);
				}
				onSuccess();
				return;
			}

			highlightField(list[0]);
		}

		/// <summary>
		/// Linear scan over the captured fields; a click counts only on the transform of a field
		/// that is Finished at that moment.
		/// </summary>
		bool isClickAllowed(Sources.World.Map.Isometry.IsoTransform tr)
		{
			foreach (FieldBuilding building in fields)
			{
				if (building.parent.objectTransform == tr
					&& building.state.growingPhase == FieldGrowingPhase.Finished)
				{
					return true;
				}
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

			// Both skip and continue end the tutorial as a failure.
			tutorial.signalSkipTutorialClick.AddListener(onCancel);
			tutorial.signalContinueTutorialClick.AddListener(onCancel);

			tutorial.content.girl.label.text = Translation._("Tap a field and move the sickle across the wheat.");
			tutorial.content.showTutorialArrow = false;
			tutorial.content.tutorialArrow.gameObject.SetActive(false);

			// The drag hint component comes from the tutorial prefab and is drawn six depth units
			// above the scene.
			tutorialDrag = tutorial.GetComponent<BuilderTutorialShowDrag>();
			tutorialDrag.tween = scene.tween;
			tutorialDrag.setDepth(scene.myDepth + 6);
		}

		/// <summary>
		/// Waits two frames after creating the overlay before running callback, so the arrow
		/// placement happens on a later frame than the overlay's creation.
		/// </summary>
		IEnumerator<YieldInstruction> showTutorial(CallbackVoid callback)
		{
			showTutorialMessage();
			yield return null;
			yield return null;
			callback();
		}

		/// <summary>
		/// The message coroutine starts from the camera's completion callback, so the overlay
		/// appears only after the pan. A missing field 0 cancels here; onTutorialStart has already
		/// run, so cleanup has fields and hooks to undo.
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

		IEnumerator<YieldInstruction> step1HighlightField()
		{
			// Hooks and the click filter are installed first; one frame passes before the camera
			// pan.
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
			BuilderTutorial_FieldGather instance = new BuilderTutorial_FieldGather();
			instance.scene = GameScene.activeScene as ChooseLevelScene;
			instance.finalCallback = callback;
			instance.start();
		}
	}
}
