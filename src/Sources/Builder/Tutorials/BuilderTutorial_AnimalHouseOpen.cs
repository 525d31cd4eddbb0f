/*
 * Guides the player to tap an animal house building on the map. The camera pans to the first such
 * building, and a message shows, then two frames later an arrow is placed above the building.
 * onTutorialStart limits map taps to animal house buildings and sets the static building-click
 * hook to success. A skip or continue press, or a missing building, reports failure.
 * finishTutorial tears down once and then reports the result. start must assign input before the
 * first step, because onTutorialStart writes to it.
 */
using System.Collections.Generic;
using Sources;
using Sources.Builder.AnimalHouse.Rendering;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.Builder.Tutorials
{
	public class BuilderTutorial_AnimalHouseOpen
	{
		const float ZOOM_LEVEL = 0.30f;

		/// <summary>
		/// Local x and y for the guide's parent; z is kept.
		/// </summary>
		readonly Vector2 GIRL_POSITION = new Vector2( 340, 0.0f );

		/// <summary>
		/// Added to the building's screenPosition to choose where the camera stops, shifting the
		/// view 1.2 units along x.
		/// </summary>
		readonly Vector3 FOCUS_CAMERA_MOVE = new Vector3( 1.2f, 0, 0 );
		/// <summary>
		/// Declared as Vector2 from a Vector3 literal, so z is dropped. It lifts the arrow 30 right
		/// and 300 up from the building's converted position.
		/// </summary>
		readonly Vector2 MOVE_ARROW = new Vector3(30.0f, 300);

		BlockGUI blockGUI;
		Tutorial tutorial;

		ChooseLevelScene scene;
		CallbackSuccess finalCallback;

		IsoInput input;

		AnimalHouseBuilding animalHouseBuilding;
		/// <summary>
		/// Every animal house found on the map; isClickAllowed accepts a tap on any of them, not
		/// only the first.
		/// </summary>
		List<AnimalHouseBuilding> animalHouseBuildings;

		Sources.PopUps.AnimalHousePopUp.AnimalHousePopUp animalHousePopUp;

		void finishTutorial( bool success )
		{
			// Nulling finalCallback first makes later onSuccess or onCancel calls harmless and
			// guarantees one report.
			if ( finalCallback != null )
			{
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

		void onTutorialStart()
		{
			AnimalHouseBuilding.hookOnBuildingClick = onSuccess;

			// Only the first building in the returned list is focused and pointed at. An empty
			// list leaves animalHouseBuilding null, which
			// focusOnAnimalHouseBuildingAndShowTutorial turns into a cancel.
			animalHouseBuildings = BuilderTutorialUtilities.getBuildingsByType<AnimalHouseBuilding>( scene.worldRenderer );
			if ( animalHouseBuildings.Count > 0 )
			{
				animalHouseBuilding = animalHouseBuildings[ 0 ];
			}

			blockGUI = new BlockGUI( scene.gameObject );

			BuilderTutorialUtilities.prepareSceneForTutorialStart( scene, ZOOM_LEVEL );
			// From here on, map taps pass only if isClickAllowed accepts the tapped transform.
			input.tutorialAllowClick = isClickAllowed;
		}

		void onTutorialFinish()
		{
			AnimalHouseBuilding.hookOnBuildingClick = null;

			clearOverlays();
			BuilderTutorialUtilities.releaseSceneAfterTutorialEnd( scene );
		}

		#region Stuff

		/// <summary>
		/// Compares the tapped transform against each building's parent objectTransform and returns
		/// false if none match. An empty list rejects all taps.
		/// </summary>
		bool isClickAllowed( IsoTransform tr )
		{
			foreach ( var building in animalHouseBuildings )
			{
				if ( building.parent.objectTransform == tr )
				{
					return true;
				}
			}

			return false;
		}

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

			tutorial.signalSkipTutorialClick.AddListener( onCancel );
			tutorial.signalContinueTutorialClick.AddListener( onCancel );

			tutorial.content.girl.label.text = Translation._("Tap on the cowshed to feed the cows and get some milk.");

			tutorial.content.showTutorialArrow = false;
			// The arrow stays hidden until highlightAnimalHouse positions it, so it never appears
			// at its default spot.
			tutorial.content.tutorialArrow.gameObject.SetActive( false );
		}

		System.Collections.IEnumerator showTutorial( CallbackVoid callback )
		{
			showTutorialMessage();

			// Two frames pass after the overlay is created before the arrow position is computed
			// from the overlay's transform.
			yield return null;
			yield return null;

			callback();
		}

		void focusOnAnimalHouseBuildingAndShowTutorial( CallbackVoid callback )
		{
			if ( animalHouseBuilding == null )
			{
				Debug.LogWarning( "Can't focus on AnimalHouse Building" );
				onCancel();
				return;
			}

			// Pan the camera first; the overlay is created only in the completion callback, after
			// the camera has moved.
			input.setCameraPosition( animalHouseBuilding.parent.screenPosition + FOCUS_CAMERA_MOVE, true, () =>
			{
				scene.StartCoroutine( showTutorial( callback ) );
			} );
		}

		Vector2 getAnimalHouseBuildingOnScreenPosition( AnimalHouseBuilding building )
		{
			// Gives the building's position in the overlay's local space, so it can be assigned
			// directly as the arrow's localPosition.
			var screenPos = BuilderTutorialUtilities.convertMapToScreenCoordinates(building.transform, input, tutorial.transform);
			return screenPos;
		}

		void highlightAnimalHouse()
		{
			var pos = getAnimalHouseBuildingOnScreenPosition( animalHouseBuilding );
			// Example: a building at (100, 50) in overlay space puts the arrow at (130, 350).
			setTutorialArrowPosition( pos + MOVE_ARROW );
		}

		void setTutorialArrowPosition( Vector2 pos )
		{
			Transform arrowPrefab = tutorial.content.tutorialArrow.transform;
			arrowPrefab.localPosition = pos;

			arrowPrefab.gameObject.SetActive( true );
		}

		System.Collections.IEnumerator step1HighlightAnimalHouse()
		{
			onTutorialStart();

			yield return null;

			focusOnAnimalHouseBuildingAndShowTutorial( highlightAnimalHouse );
		}

		void start()
		{
			// Must come before the coroutine, which uses input in onTutorialStart.
			input = scene.worldRenderer.input;

			scene.StartCoroutine( step1HighlightAnimalHouse() );
		}

		#endregion

		public static void startTutorial( CallbackSuccess callback )
		{
			var tutor = new BuilderTutorial_AnimalHouseOpen()
			{
				scene = GameScene.activeScene as ChooseLevelScene,
				finalCallback = callback,
			};

			tutor.start();
		}
	}
}
