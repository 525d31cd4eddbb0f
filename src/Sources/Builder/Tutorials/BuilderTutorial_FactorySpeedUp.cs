using System.Collections;
using Sources.PopUps.FactoryPopUp;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;
using UnityEngine.Events;


namespace Sources.Builder.Tutorials
{
    public class BuilderTutorial_FactorySpeedUp
    {
        private const float ZOOM_LEVEL = 0.3f;

        private readonly Vector2 GIRL_POSITION_IN_FACTORY = new Vector2(10f, 300f);
        private readonly Vector2 ARROW_POSITION_IN_FACTORY_SPEED_UP = new Vector2(-330f, -100f);

        
        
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
        /// Factory Pop Up
        /// </summary>
        private FactoryPopUp factoryPopUp;

        
        
        public BuilderTutorial_FactorySpeedUp()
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
            // Factory pop up close event
            factoryPopUp.signalOnClose.AddListener(onCancel);
            
            // User must press "Speed up" button
            FactoryPopUp.hookOnSpeedUp = onSuccess;

            // Block GUI while tutorial is here
            blockGUI = new BlockGUI(scene.gameObject);
            
            // Disable things
            BuilderTutorialUtilities.prepareSceneForTutorialStart(scene, ZOOM_LEVEL);
        }
        
        /// <summary>
        /// Executed at the end of tutorial
        /// </summary>
        private void onTutorialFinish()
        {
            FactoryPopUp.hookOnSpeedUp = null;
            
            factoryPopUp.signalOnClose.RemoveListener(onCancel);
            
            clearOverlays();
            
            BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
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
            TutorialConfig tutConfig = new TutorialConfig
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
                tutConfig);
            
            setGirlPosition(GIRL_POSITION_IN_FACTORY);
            tutorial.content.girl.gameObject.SetActive(true);

            // Assign events
            tutorial.signalSkipTutorialClick.AddListener(onCancel);
            tutorial.signalContinueTutorialClick.AddListener(onCancel);
            
            tutorial.content.girl.label.text = Translation._("Tap this speed-up button to receive your products right away.");
            
            // Show tutorial arrow
            setTutorialArrowPosition(ARROW_POSITION_IN_FACTORY_SPEED_UP);
            tutorial.content.setTutorialArrowAngle(0f);
            tutorial.content.tutorialArrow.gameObject.SetActive(true);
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
        /// Wait a frame and begin showing the tutorial
        /// </summary>
        private IEnumerator step1ShowMessage()
        {
            // Tutorial start
            onTutorialStart();
            
            yield return null;
            
            // Show tutorial
            showTutorialMessage();
        }
        
        /// <summary>
        /// First step of tutorial
        /// </summary>
        private void start()
        {
            scene.StartCoroutine(step1ShowMessage());
        }
        
        
        
        
        /// <summary>
        /// Start tutorial with this pop up
        /// </summary>
        public static void startTutorial(FactoryPopUp factoryPopUp, CallbackSuccess callback)
        {
            BuilderTutorial_FactorySpeedUp tutorial = new BuilderTutorial_FactorySpeedUp();
            tutorial.scene = GameScene.activeScene as ChooseLevelScene;
            tutorial.finalCallback = callback;
            tutorial.factoryPopUp = factoryPopUp;

            tutorial.start();
        }
    }
}
