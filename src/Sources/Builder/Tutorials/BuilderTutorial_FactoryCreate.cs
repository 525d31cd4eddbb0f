using System.Collections;
using Sources.PopUps.FactoryPopUp;
using Sources.Builder.Factory.Rendering;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;
using UnityEngine.Events;


namespace Sources.Builder.Tutorials
{
    public class BuilderTutorial_FactoryCreate
    {
        private const float ZOOM_LEVEL = 0.3f;

        private readonly Vector2 GIRL_POSITION_IN_FACTORY = new Vector2(10f, 300f);
        private readonly Vector2 ARROW_POSITION_IN_FACTORY = new Vector2(-360f, -360f);

        
        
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
        /// Tutorial with icon drag animation
        /// </summary>
        private BuilderTutorialShowDrag tutorialDrag;

        /// <summary>
        /// Factory Pop Up
        /// </summary>
        private FactoryPopUp factoryPopUp;

        /// <summary>
        /// Is user dragging some icon right now
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Execute this callback on drag end
        /// </summary>
        private CallbackVoid callOnDragEnd;
        
        
        
        public BuilderTutorial_FactoryCreate()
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
        /// Pop up is yelling about lack of icons
        /// </summary>
        private void onNotEnoughIngredientsPopUp(BuySomethingMPopUp popUp)
        {
            // Yep we don't have enough icons, quit this tutorial
            onCancel();
        }
        

        /// <summary>
        /// Executed when tutorial has started
        /// </summary>
        private void onTutorialStart()
        {
            // Factory pop up close event
            factoryPopUp.signalOnClose.AddListener(onCancel);
            
            // Ingredients must be added to our box
            FactoryPopUp.hookOnActiveBoxSet = onIngredientsAddedToBox;

            // Quit the tutorial if the not enough icons PopUp appears
            BuySomethingMPopUp.hookOnPopUpCreated = onNotEnoughIngredientsPopUp;
            
            // Some event when drag starts
            FieldDraggableIcon.hookDragStart = onIconDrag;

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
            FactoryPopUp.hookOnActiveBoxSet = null;
            BuySomethingMPopUp.hookOnPopUpCreated = null;
            FieldDraggableIcon.hookDragStart = null;
            factoryPopUp.signalOnClose.RemoveListener(onCancel);
            
            clearOverlays();
            
            BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
        }
        
        /// <summary>
        /// Ingredients are in place, cool, success!
        /// </summary>
        private void onIngredientsAddedToBox()
        {
            tutorialDrag.stopAnimation();
            onSuccess();
        }
        
        /// <summary>
        /// FieldDraggableIcon.hookDragStart event
        /// </summary>
        private void onIconDrag(bool isNewDragging)
        {
            isDragging = isNewDragging;
            
            if (!isDragging)
            {
                if (callOnDragEnd != null)
                {
                    CallbackVoid call = callOnDragEnd;
                    callOnDragEnd = null;
                    call();
                }
            }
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
        /// Refresh drag icon animation
        /// </summary>
        private void refreshDragAnimation()
        {
            if (tutorialDrag == null) return;
            
            // Get Pop Up & Scroll View
            FactoryChooseProductPanel pan = null;
            FactoryBoxItem box = null;
            if (factoryPopUp != null)
            {
                pan = factoryPopUp.chooseProductPanel;
                box = factoryPopUp.getBox(0);
            }
            
            // If something is missing - no animation, bye-bye
            if (pan == null || box == null)
            {
                tutorialDrag.stopAnimation();
            }
            else
            {
                // Get first icon
                DraggableIconsScrollView.Item icon = pan.getProduct(0);
                // Set drag object
                tutorialDrag.setMouseLoad(icon.icon);
                
                // Setup animation
                Transform iconTrans = pan.scrollView.grid.GetChild(0);
                Vector3 from = iconTrans.position;
                Vector3 to = box.transform.position;
                tutorialDrag.startNewAnimation(from, to);
            }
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
            
            tutorial.content.girl.label.text = Translation._("Drag the ingredients into the box.");
            
            // Show tutorial arrow
            setTutorialArrowPosition(ARROW_POSITION_IN_FACTORY);
            tutorial.content.setTutorialArrowAngle(180f);
            tutorial.content.tutorialArrow.gameObject.SetActive(true);
            
            // Tutorial drag pic
            tutorialDrag = tutorial.GetComponent<BuilderTutorialShowDrag>();
            tutorialDrag.tween = scene.tween;
            tutorialDrag.setDepth(scene.myDepth + 6);
            refreshDragAnimation();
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
            BuilderTutorial_FactoryCreate tutorial = new BuilderTutorial_FactoryCreate();
            tutorial.scene = GameScene.activeScene as ChooseLevelScene;
            tutorial.finalCallback = callback;
            tutorial.factoryPopUp = factoryPopUp;

            tutorial.start();
        }
    }
}
