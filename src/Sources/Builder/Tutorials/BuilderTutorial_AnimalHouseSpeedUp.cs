/*
 * Leads the player through speeding up an animal in an open animal house pop-up. An arrow points
 * at the given animal item, and after the speed-up pop-up is created the arrow is shifted and
 * flipped. Static hooks on both pop-ups drive the steps. The speed-up hook reports success.
 * Closing the house pop-up, disabling the speed-up pop-up, or pressing skip or continue reports
 * failure. finishTutorial runs its teardown once, clearing every hook before releasing the scene
 * and calling back.
 */
using Sources;
using Sources.Builder.AnimalHouse.Rendering;
using Sources.PopUps.AnimalHousePopUp;
using UnityEngine;

namespace Sources.Builder.Tutorials
{
	public class BuilderTutorial_AnimalHouseSpeedUp
	{
		const float ZOOM_LEVEL = 0.30f;

		readonly Vector2 GIRL_POSITION = new Vector2( 10.0f, 300 );

		/// <summary>
		/// Offset below the item while only the house pop-up is open: local (50, 100) gives an
		/// arrow at (50, -180).
		/// </summary>
		readonly static Vector3 MOVE_ARROW = new Vector3( 0, -280.0f );
		/// <summary>
		/// Smaller offset used once the speed-up pop-up exists: the same item gives (50, -110),
		/// paired with an angle of 90 instead of 270.
		/// </summary>
		readonly static Vector3 MOVE_ARROW_SPEED_UP = new Vector3( 0, -210.0f );

		BlockGUI blockGUI;
		Tutorial tutorial;

		ChooseLevelScene scene;
		CallbackSuccess finalCallback;

		AnimalHousePopUp animalHousePopUp;
		AnimalItem animalItem;

		void finishTutorial( bool success )
		{
			if ( finalCallback != null )
			{
				// Clearing finalCallback first matters here because hookOnDisable can fire after
				// hookOnSpeedUp. That later onCancel then finds no callback and does nothing.
				var callback = finalCallback;
				finalCallback = null;

				onTutorialFinish();

				callback( success );
			}
		}

		void onSuccess()
		{
			finishTutorial( true );
		}

		void onCancel()
		{
			finishTutorial( false );
		}

		void clearOverlays()
		{
			if ( tutorial != null )
			{
				tutorial.hide();
				tutorial = null;
			}

			if ( blockGUI != null )
			{
				blockGUI.unblockGUI();
				blockGUI = null;
			}
		}

		void updateArrowPosition()
		{
			// Uses the item's current world position each time the house pop-up opens, so the
			// arrow follows the item.
			setTutorialArrowWorldPosition( animalItem.transform.position, MOVE_ARROW );
		}

		void onSpeedUpPopUpOpened()
		{
			// The arrow is still anchored to the same animal item, only with the speed-up offset;
			// setting the angle to 90 reverses the 270 used in showTutorialMessage.
			setTutorialArrowWorldPosition( animalItem.transform.position, MOVE_ARROW_SPEED_UP );

			tutorial.content.setTutorialArrowAngle( 90 );
		}

		void onTutorialStart()
		{
			animalHousePopUp.signalOnClose.AddListener( onCancel );
			AnimalHousePopUp.hookOnPopUpOpened = updateArrowPosition;

			AnimalSpeedUpPopUp.hookOnPopUpCreated = onSpeedUpPopUpOpened;
			AnimalSpeedUpPopUp.hookOnSpeedUp = onSuccess;
			// Disabling the speed-up pop-up without a prior speed-up counts as cancelling the
			// tutorial.
			AnimalSpeedUpPopUp.hookOnDisable = onCancel;

			blockGUI = new BlockGUI( scene.gameObject );
			BuilderTutorialUtilities.prepareSceneForTutorialStart( scene, ZOOM_LEVEL );
		}

		void onTutorialFinish()
		{
			animalHousePopUp.signalOnClose.RemoveListener( onCancel );
			AnimalHousePopUp.hookOnPopUpOpened = null;

			// All three speed-up hooks are static, so they are reset here; otherwise later pop-ups
			// would call into this finished tutorial.
			AnimalSpeedUpPopUp.hookOnPopUpCreated = null;
			AnimalSpeedUpPopUp.hookOnSpeedUp = null;
			AnimalSpeedUpPopUp.hookOnDisable = null;

			clearOverlays();
			BuilderTutorialUtilities.releaseSceneAfterTutorialEnd( scene );
		}

		#region Stuff

		void setGirlPosition( Vector2 newPosition )
		{
			Transform girlPrefab = tutorial.content.girlPrefab.parent.transform;

			var newPos = girlPrefab.localPosition;
			newPos.x = newPosition.x;
			newPos.y = newPosition.y;

			girlPrefab.localPosition = newPos;
		}

		void showTutorialMessage()
		{
			var config = new TutorialConfig()
			{
				hintPosition = TutorialHintPosition.Center,
				textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight,
				additionalDepth = 50,
				tutorialArrow = new TutorialArrowConfig()
				{
					arrowAngle = 90,
					arrowPosition = Vector2.zero,
					arrowSize = 200,
				},
			};

			tutorial = Tutorial.createWithConfig( scene, scene.worldRenderer.prefabBuilderTutorial, config );

			setGirlPosition( GIRL_POSITION );

			tutorial.content.girl.gameObject.SetActive(true);

			tutorial.signalSkipTutorialClick.AddListener( onCancel );
			tutorial.signalContinueTutorialClick.AddListener( onCancel );

			// Only the green finish button counts as success; tapping the cow just moves on to the
			// speed-up pop-up.
			tutorial.content.girl.label.text = Translation._("Tap the cow, then tap the green finish button.");

			updateArrowPosition();
			// Set after updateArrowPosition, replacing the config's 90 so the arrow's angle is 270
			// until the speed-up pop-up appears.
			tutorial.content.setTutorialArrowAngle( 270 );

			tutorial.content.tutorialArrow.gameObject.SetActive( true );
		}

		void setTutorialArrowWorldPosition( Vector2 worldPos, Vector3 shift )
		{
			Transform arrowPrefab = tutorial.content.tutorialArrow.transform;
			// x and y of the world position are converted into overlay space, then the chosen
			// shift is added.
			arrowPrefab.localPosition = tutorial.transform.InverseTransformPoint(worldPos) + shift;

			arrowPrefab.gameObject.SetActive( true );
		}

		System.Collections.IEnumerator step1ShowMessage()
		{
			onTutorialStart();

			// The overlay is created one frame after the hooks and scene preparation. Hook
			// handlers that touch tutorial depend on it existing.
			yield return null;

			showTutorialMessage();
		}

		void start()
		{
			scene.StartCoroutine( step1ShowMessage() );
		}

		#endregion

		public static void startTutorial( AnimalHousePopUp animalHousePopUp, AnimalItem animalItem, CallbackSuccess callback )
		{
			// scene comes from the active scene and is null if it is not a ChooseLevelScene.
			var tutor = new BuilderTutorial_AnimalHouseSpeedUp()
			{
				scene = GameScene.activeScene as ChooseLevelScene,
				finalCallback = callback,
				animalHousePopUp = animalHousePopUp,
				animalItem = animalItem,
			};

			tutor.start();
		}
	}
}
