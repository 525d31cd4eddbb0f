/*
 * Runs a tutorial that shows how to drag feed onto the first animal in an open animal-house
 * pop-up. A coroutine installs static hooks and a GUI block, waits one frame, and then shows the
 * hint with a looping drag animation from the feed icon to the animal. Feeding ends it as a
 * success. Closing the pop-up, pressing skip or continue, or a not-enough-ingredients pop-up ends
 * it as a failure. In every case the hooks, overlays and scene preparation are undone before the
 * caller's callback runs.
 */
using System.Collections;
using UnityEngine;
using Sources.PopUps.AnimalHousePopUp;
using Sources.World.Map.Buildings.UI.DraggableScrollView;

namespace Sources.Builder.Tutorials
{
    public class BuilderTutorial_AnimalHouseFeed
    {
        private const float ZOOM_LEVEL = 0.3f;
         
        /// <summary>
        /// These are local positions for the hint character's parent transform and for the tutorial
        /// arrow.
        /// </summary>
        private readonly Vector2 GIRL_POSITION = new Vector2(10f, 300f);
        private readonly Vector2 ARROW_POSITION = new Vector2(-220f, -360f);
        private BlockGUI blockGUI;
        private Tutorial tutorial;
        private ChooseLevelScene scene;
        /// <summary>
        /// This also serves as the "still running" flag, since finishTutorial clears it before
        /// doing anything else.
        /// </summary>
        private CallbackSuccess finalCallback;
        private BuilderTutorialShowDrag tutorialDrag;
        private AnimalHousePopUp animalHousePopUp;
        private bool isDragging;
        /// <summary>
        /// When set, this runs once on the next transition from dragging to not dragging.
        /// </summary>
        private CallbackVoid callOnDragEnd;

        private void finishTutorial(bool success)
        {
            if (finalCallback != null)
            {
                // The callback is copied and the field is cleared before cleanup, so any finish
                // triggered during cleanup or inside the callback returns immediately.
                var callback = finalCallback;
                finalCallback = null;
                onTutorialFinish();
                callback(success);
            }
        }

        private void onSuccess()
        {
            finishTutorial(true);
        }

        private void onCancel()
        {
            finishTutorial(false);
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

        /// <summary>
        /// Any not-enough-ingredients pop-up that appears during the tutorial ends it as a failure.
        /// </summary>
        private void onNotEnoughIngredientsPopUp(BuySomethingMPopUp popUp)
        {
            onCancel();
        }
        
        private void onTutorialStart()
        {
            // The hooks are static fields, so every pop-up and icon of those types reports to this
            // instance until onTutorialFinish sets them back to null.
            animalHousePopUp.signalOnClose.AddListener(onCancel);
            AnimalHousePopUp.hookOnAnimalStartEating = onIngredientsAddedToBox;
            BuySomethingMPopUp.hookOnPopUpCreated = onNotEnoughIngredientsPopUp;
            FieldDraggableIcon.hookDragStart = onIconDrag;
            blockGUI = new BlockGUI(scene.gameObject);

            // The scene is zoomed to ZOOM_LEVEL; releaseSceneAfterTutorialEnd undoes this in
            // onTutorialFinish.
            BuilderTutorialUtilities.prepareSceneForTutorialStart(scene, ZOOM_LEVEL);
        }

        private void onTutorialFinish()
        {
            AnimalHousePopUp.hookOnAnimalStartEating = null;
            BuySomethingMPopUp.hookOnPopUpCreated = null;
            FieldDraggableIcon.hookDragStart = null;
            // tutorialDrag is null when finishing happens before the hint is shown, so the check
            // avoids stopping an animation that never started.
            if (tutorialDrag != null)
            {
                tutorialDrag.stopAnimation();
                tutorialDrag = null;
            }
            clearOverlays();
            BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
        }

        private void onIngredientsAddedToBox()
        {
            // The animation stops here before finishing, and onTutorialFinish stops it again and
            // drops the reference.
            tutorialDrag.stopAnimation();
            onSuccess();
        }

        private void onIconDrag(bool isNewDragging)
        {
            isDragging = isNewDragging;
            // Only the end of a drag fires the pending callback. It is cleared before the call, so
            // it runs once.
            if (!isDragging && callOnDragEnd != null)
            {
                var callback = callOnDragEnd;
                callOnDragEnd = null;
                callback();
            }
        }
        
        private void setGirlPosition(Vector2 newPosition)
        {
            // The parent of the girl prefab is moved, and its z coordinate is kept.
            var t = tutorial.content.girlPrefab.parent.transform;
            Vector3 pos = t.localPosition;
            pos.x = newPosition.x;
            pos.y = newPosition.y;
            t.localPosition = pos;
        }

        void refreshDragAnimation()
        {
            if (tutorialDrag == null)
            {
                return;
            }

            AnimalHouseDragDropIcon ingredientIcon = null;
            AnimalItem animalView = null;

            if (animalHousePopUp != null && animalHousePopUp.animalsList != null)
            {
                ingredientIcon = animalHousePopUp.ingredientIcon;
                // Only the first animal in the list is used as the drop target.
                animalView = animalHousePopUp.animalsList[0];
            }

            // When the pop-up offers no feed icon or no animal, the hint animation is stopped and
            // no path is drawn.
            if (ingredientIcon == null || animalView == null)
            {
                tutorialDrag.stopAnimation();
                return;
            }

            // The drag hint carries the feed's sprite and runs from the icon's world position to
            // the animal's world position.
            tutorialDrag.setMouseLoad(animalHousePopUp.feedSprite.sprite2D);
            Vector3 source = ingredientIcon.transform.position;
            Vector3 dest = animalView.transform.position;
            tutorialDrag.startNewAnimation(source, dest);
        }

        void showTutorialMessage()
        {
            TutorialConfig config = new TutorialConfig()
            {
                hintPosition = TutorialHintPosition.Top,
                textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight,
                additionalDepth = 50,
                tutorialArrow = new TutorialArrowConfig()
                {
                    arrowAngle = 90,
                    arrowPosition = Vector2.zero,
                    arrowSize = 200
                }
            };

            tutorial = Tutorial.createWithConfig(scene, scene.worldRenderer.prefabBuilderTutorial, config);
            setGirlPosition(GIRL_POSITION);
            tutorial.content.girl.gameObject.SetActive(true);
            tutorial.signalSkipTutorialClick.AddListener(onCancel);
            // Skip and continue both cancel, so success comes only from actually feeding.
            tutorial.signalContinueTutorialClick.AddListener(onCancel);
            tutorial.content.girl.label.text = Translation._("Drop the feed over the cow.");
            setTutorialArrowPosition(ARROW_POSITION);
            // The arrow is placed at ARROW_POSITION and turned to 180 degrees, which overrides the
            // 90 in the config.
            tutorial.content.setTutorialArrowAngle(180f);
            tutorial.content.tutorialArrow.gameObject.SetActive(true);

            // The drag helper is a component on the tutorial object, and it shares the scene's
            // tween.
            tutorialDrag = tutorial.GetComponent<BuilderTutorialShowDrag>();
            tutorialDrag.tween = scene.tween;
            tutorialDrag.setDepth(scene.myDepth + 6);
            refreshDragAnimation();
        }

        private void setTutorialArrowPosition(Vector2 pos)
        {
            Transform t = tutorial.content.tutorialArrow.transform;
            t.localPosition = pos;
            t.gameObject.SetActive(true);
        }

        private IEnumerator step1ShowMessage()
        {
            onTutorialStart();
            // The hint is created one frame after the hooks and the GUI block are in place.
            yield return null;
            
            showTutorialMessage();
        }

        private void start()
        {
            // The coroutine runs on the scene, so the tutorial's steps depend on that scene being
            // active.
            scene.StartCoroutine(step1ShowMessage());
        }
        
        public static void startTutorial(AnimalHousePopUp animalHousePopUp, CallbackSuccess callback)
        {
            // The active scene must be a ChooseLevelScene, because start runs the coroutine on it
            // and the hint is built from its worldRenderer.
            var instance = new BuilderTutorial_AnimalHouseFeed()
            {
                scene = GameScene.activeScene as ChooseLevelScene,
                finalCallback = callback,
                animalHousePopUp = animalHousePopUp,
            };
            instance.start();
        }
    }
}
