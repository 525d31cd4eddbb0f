using System.Collections;
using System.Collections.Generic;
using Sources.PopUps.OrdersPopUp;
using Sources.Builder.Orders;
using Sources.Builder.Orders.Rendering;
using Sources.World.Map.Isometry;
using UnityEngine;
using UnityEngine.Events;


namespace Sources.Builder.Tutorials
{
    public class BuilderTutorial_CreateOrders
    {
        private const float ZOOM_LEVEL = 0.3f;

        private readonly Vector2 GIRL_POSITION = new Vector2(340f, 0);
        private readonly Vector2 ARROW_POSITION_IN_ORDERS_ORDER = new Vector2(-50f, -50f);
        private readonly Vector2 ARROW_POSITION_IN_ORDERS_SEND = new Vector2(500f, -155f);
        
        private readonly Vector3 FOCUS_CAMERA_MOVE = new Vector3(1.2f, 0);

        // Move arrow pointer to the click spot
        private readonly Vector2 MOVE_ARROW = (Vector2)(new Vector3(-10f, 220f));

        
        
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
        /// Current Orders interface
        /// </summary>
        private OrdersPopUp ordersPopUp;
        /// <summary>
        /// Building for creating orders
        /// </summary>
        private OrdersBuilding ordersBuilding;
        /// <summary>
        /// List of orders buildings on the scene
        /// </summary>
        private List<OrdersBuilding> ordersBuildings;
        
        
        
        public BuilderTutorial_CreateOrders()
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
            // Set static callbacks
            OrdersPopUp.hookOnPopUpCreated = onOrdersPopUpCreated;
            OrdersPopUp.hookOnPopUpOpened = onOrdersPopUpOpened;
            OrdersPopUp.hookOnOrderSelected = onOrdersPopUpOrderSelected;
            OrdersPopUp.tutorialNoNewOrders = true;

            // Generate tutorial orders
            OrdersManager.Instance.generateTutorialOrders();
            
            // Prepare orders buildings
            ordersBuildings = BuilderTutorialUtilities.getBuildingsByType<OrdersBuilding>(scene.worldRenderer);
            if (ordersBuildings.Count > 0)
            {
                ordersBuilding = ordersBuildings[0];
            }
            

            // Block GUI while tutorial is here
            blockGUI = new BlockGUI(scene.gameObject);
            
            // Disable things
            BuilderTutorialUtilities.prepareSceneForTutorialStart(scene, ZOOM_LEVEL);
            input.tutorialAllowClick = isClickAllowedBeforeTutorialInit;
        }
        
        /// <summary>
        /// Executed at the end of tutorial
        /// </summary>
        private void onTutorialFinish()
        {
            OrdersPopUp.hookOnPopUpCreated = null;
            OrdersPopUp.hookOnPopUpOpened = null;
            OrdersPopUp.hookOnOrderSelected = null;
            OrdersPopUp.tutorialNoNewOrders = false;
            
            if (ordersPopUp != null)
            {
                ordersPopUp.hide();
            }
            
            clearOverlays();
            
            BuilderTutorialUtilities.releaseSceneAfterTutorialEnd(scene);
        }
        
        /// <summary>
        /// Get orders building screen canvas position
        /// </summary>
        private Vector2 getOrdersBuildingOnScreenPosition(OrdersBuilding building)
        {
            Vector2 pos = BuilderTutorialUtilities.convertMapToScreenCoordinates(
                building.transform, input, tutorial.transform);
            return pos;
        }
        
        /// <summary>
        /// Move arrow to the orders building
        /// </summary>
        private void highlightOrdersBuilding()
        {
            Vector2 building = getOrdersBuildingOnScreenPosition(ordersBuilding);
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
        /// Check if the desired click can be done BEFORE tutorial begins
        /// </summary>
        private bool isClickAllowedBeforeTutorialInit(IsoTransform tr)
        {
            return false;
        }
        
        /// <summary>
        /// Check if the desired click can be done in isometry
        /// </summary>
        private bool isClickAllowed(IsoTransform tr)
        {
            // Only allow click on our building
            foreach (OrdersBuilding building in ordersBuildings)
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
            
            // Create
            tutorial = Tutorial.createWithConfig(scene, 
                scene.worldRenderer.prefabBuilderTutorial,
                config);
            
            setGirlPosition(GIRL_POSITION);

            // Assign events
            tutorial.signalSkipTutorialClick.AddListener(onCancel);
            tutorial.signalContinueTutorialClick.AddListener(onCancel);
            
            tutorial.content.girl.label.text = Translation._("You will see all your orders on this board. Let's tap it.");
            
            // Hide arrow for now
            tutorial.content.showTutorialArrow = false;
            tutorial.content.tutorialArrow.gameObject.SetActive(false);
            
            input.tutorialAllowClick = isClickAllowed;
        }
        
        /// <summary>
        /// Event after Orders Pop Up has been created
        /// </summary>
        private void onOrdersPopUpCreated(OrdersPopUp newOrdersPopUp)
        {
            ordersPopUp = newOrdersPopUp;
            ordersPopUp.signalOnClose.AddListener(onCancel);
            
            // Arrow
            setTutorialArrowPosition(ARROW_POSITION_IN_ORDERS_ORDER);
            tutorial.content.setTutorialArrowAngle(0f);

            // Hide all
            tutorial.content.girl.gameObject.SetActive(false);
            // Also hide tutorial arrow, it will show after some time
            tutorial.content.tutorialArrow.gameObject.SetActive(false);
        }

        /// <summary>
        /// Event after an Order is Selected in the Orders Pop Up
        /// </summary>
        private void onOrdersPopUpOrderSelected()
        {
            // Set event listener on send button
            ordersPopUp.signalOnSendClick.AddListener(() => { onSuccess(); });

            tutorial.content.tutorialArrow.gameObject.SetActive(false);
            setTutorialArrowPosition(ARROW_POSITION_IN_ORDERS_SEND);
            tutorial.content.setTutorialArrowAngle(90f);
            tutorial.content.tutorialArrow.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Called when Orders Pop Up has been opened
        /// </summary>
        private void onOrdersPopUpOpened()
        {
            tutorial.content.tutorialArrow.gameObject.SetActive(true);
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
        /// Focus on the orders building, then show tutorial
        /// </summary>
        private void focusOnOrdersBuildingAndShowTutorial(CallbackVoid callback)
        {
            if (ordersBuilding == null)
            {
                Debug.LogWarning("Can't focus on Order Building");
                onCancel();
                return;
            }
            
            input.setCameraPosition(ordersBuilding.parent.screenPosition + FOCUS_CAMERA_MOVE, true, () => 
            {
                scene.StartCoroutine(showTutorial(callback));
            });
        }

        /// <summary>
        /// Show message and highlight building
        /// </summary>
        private IEnumerator step1HighlightField()
        {
            // Tutorial start
            onTutorialStart();
            
            yield return null;
            
            // Focus on building, highlight it
            focusOnOrdersBuildingAndShowTutorial(highlightOrdersBuilding);
        }
        
        /// <summary>
        /// First step of tutorial
        /// </summary>
        private void start()
        {
            // Get world input
            input = scene.worldRenderer.input;
            
            scene.StartCoroutine(step1HighlightField());
        }
        
        
        
        /// <summary>
        /// Check if we can start this tutorial
        /// </summary>
        private static bool canStartTutorial()
        {
            return true;
        }
        
        /// <summary>
        /// Start tutorial
        /// </summary>
        public static void startTutorial(CallbackSuccess callback)
        {
            if (!canStartTutorial())
            {
                callback(false);
                return;
            }
            
            BuilderTutorial_CreateOrders tutorial = new BuilderTutorial_CreateOrders();
            tutorial.scene = GameScene.activeScene as ChooseLevelScene;
            tutorial.finalCallback = callback;
            
            tutorial.start();
        }
    }
}
