using System.Collections;
using System.Collections.Generic;
using Sources.PopUps.FactoryPopUp;
using Sources.Builder.Factory.Rendering;
using Sources.World.Map.Isometry;
using UnityEngine;
using UnityEngine.Events;


namespace Sources.Builder.Tutorials
{
    public class BuilderTutorial_FactoryOpen
    {
        private const float ZOOM_LEVEL = 0.3f;

        private readonly Vector2 GIRL_POSITION = new Vector2(340f, 0);
        
        private readonly Vector3 FOCUS_CAMERA_MOVE = new Vector3(1.2f, 0);

        // Move arrow pointer to the click spot
        private readonly Vector2 MOVE_ARROW = (Vector2)(new Vector3(30f, 300f));

        
        
        private BlockGUI blockGUI;
        
        private Tutorial tutorial;
        
        /// <summary>
        /// Scene where tutorial takes place
        /// </summary>
        private ChooseLevelScene scene;
        /// <summary>
        /// Callback for executing after tutorial is finished
        /// </summary>
        private CallbackSuccess finalCallback;
        /// <summary>
        /// World input
        /// </summary>
        private IsoInput input;
        /// <summary>
        /// Current Factory Pop Up
        /// </summary>
        private FactoryPopUp factoryPopUp;
        /// <summary>
        /// Building for production
        /// </summary>
        private FactoryBuilding factoryBuilding;
        /// <summary>
        /// List of factory buildings on the scene
        /// </summary>
        private List<FactoryBuilding> factoryBuildings;
        

        
        public BuilderTutorial_FactoryOpen()
        {
        }
        
        /// <summary>
        /// Called at the end of tutorial step
        /// </summary>
        private void finishTutorial(bool success)
        {
            if (finalCallback != null)
            {
                CallbackSuccess callback = finalCallback;
                finalCallback = null;
                onTutorialFinish();
                callback(success);
            }
        }
        
        /// <summary>
        /// Success callback
        /// (player is ok with it, we made what we wanted)
        /// </summary>
        private void onSuccess()
        {
            finishTutorial(true);
        }
        
        /// <summary>
        /// Cancel callback (player wants to close all and cancel)
        /// </summary>
        private void onCancel()
        {
            finishTutorial(false);
        }
        
        /// <summary>
        /// Clear all tutorial overlays, unlock gui blocker
        /// </summary>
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
        /// Executed when tutorial has started
        /// </summary>
        private void onTutorialStart()
        {
            // Set callback for clicking production
            FactoryBuilding.hookOnBuildingClick = onSuccess;

            // Prepare factory buildings
            factoryBuildings = BuilderTutorialUtilities.getBuildingsByType<FactoryBuilding>(scene.worldRenderer);
            if (factoryBuildings.Count > 0)
            {
                factoryBuilding = factoryBuildings[0];
            }
            

            // Block GUI while tutorial is here
            blockGUI = new BlockGUI(scene.gameObject);
            
            // Disable things
            BuilderTutorialUtilities.prepareSceneForTutorialStart(scene, ZOOM_LEVEL);
            input.tutorialAllowClick = isClickAllowed;
        }
        
        /// <summary>
        /// Executed at the end of tutorial
        /// </summary>
        private void onTutorialFinish()
        {
            FactoryBuilding.hookOnBuildingClick = null;
            
            clearOverlays();
            
            BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
        }
        
        /// <summary>
        /// Check if the desired click can be done in isometry
        /// </summary>
        private bool isClickAllowed(IsoTransform tr)
        {
            // Only allow click on our building
            foreach (FactoryBuilding building in factoryBuildings)
            {
                if (building.parent.objectTransform == tr)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Move girl to the new position
        /// </summary>
        private void setGirlPosition(Vector2 newPosition)
        {
            Transform girlTrans = tutorial.content.girlPrefab.parent.transform;
            Vector3 pos = girlTrans.localPosition;
            pos.x = newPosition.x;
            pos.y = newPosition.y;
            girlTrans.localPosition = pos;
        }

        /// <summary>
        /// Show every message
        /// </summary>
        private void showTutorialMessage()
        {
            TutorialConfig config = new TutorialConfig
            {
                hintPosition = TutorialHintPosition.Center,
                textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight,
                additionalDepth = 50,
                tutorialArrow = new TutorialArrowConfig
                {
                    arrowAngle = 90f,
                    arrowPosition = Vector2.zero,
                    arrowSize = 200f,
                }
            };
            
            // Create factory message window
            tutorial = Tutorial.createWithConfig(scene, 
                scene.worldRenderer.prefabBuilderTutorial,
                config);
            
            setGirlPosition(GIRL_POSITION);

            // Assign events
            tutorial.signalSkipTutorialClick.AddListener(onCancel);
            tutorial.signalContinueTutorialClick.AddListener(onCancel);
            
            tutorial.content.girl.label.text = Translation._("Click on the mill to start creating the products.");
            
            // Hide arrow for now
            tutorial.content.showTutorialArrow = false;
            tutorial.content.tutorialArrow.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Show tutorial, call callback when message is show and active
        /// </summary>
        private IEnumerator showTutorial(CallbackVoid callback)
        {
            // Show tutorial
            showTutorialMessage();
            
            // Wait for tutorial to appear
            yield return null;
            yield return null;
            
            // Callback after tutorial appears
            callback();
        }
        
        /// <summary>
        /// Focus on the factory building, then show tutorial
        /// </summary>
        private void focusOnFactoryBuildingAndShowTutorial(CallbackVoid callback)
        {
            if (factoryBuilding == null)
            {
                Debug.LogWarning("Can't focus on Factory Building");
                onCancel();
                return;
            }
            
            input.setCameraPosition(factoryBuilding.parent.screenPosition + FOCUS_CAMERA_MOVE, true, () => 
            {
                scene.StartCoroutine(showTutorial(callback));
            });
        }
        
        /// <summary>
        /// Get factory building screen canvas position
        /// </summary>
        private Vector2 getFactoryBuildingOnScreenPosition(FactoryBuilding building)
        {
            Vector2 pos = BuilderTutorialUtilities.convertMapToScreenCoordinates(
                building.transform, input, tutorial.transform);
            return pos;
        }
        
        /// <summary>
        /// Move arrow to the factory building
        /// </summary>
        private void highlightFactory()
        {
            Vector2 building = getFactoryBuildingOnScreenPosition(factoryBuilding);
            setTutorialArrowPosition(building + MOVE_ARROW);
        }
        
        /// <summary>
        /// Set position to the tutorial arrow
        /// </summary>
        private void setTutorialArrowPosition(Vector2 pos)
        {
            Transform objTransform = tutorial.content.tutorialArrow.transform;
            objTransform.localPosition = pos;
            objTransform.gameObject.SetActive(true);
        }


        /// <summary>
        /// Show message and highlight building
        /// </summary>
        private IEnumerator step1HighlightFactory()
        {
            // Tutorial start
            onTutorialStart();
            
            yield return null;
            
            // Focus on building, highlight it
            focusOnFactoryBuildingAndShowTutorial(highlightFactory);
        }
        
        /// <summary>
        /// First step of tutorial
        /// </summary>
        private void start()
        {
            // Get world input
            input = scene.worldRenderer.input;
            
            scene.StartCoroutine(step1HighlightFactory());
        }
        
        
        
        /// <summary>
        /// Start tutorial
        /// </summary>
        public static void startTutorial(CallbackSuccess callback)
        {
            BuilderTutorial_FactoryOpen tutorial = new BuilderTutorial_FactoryOpen();
            tutorial.scene = GameScene.activeScene as ChooseLevelScene;
            tutorial.finalCallback = callback;
            
            tutorial.start();
        }
    }
}
