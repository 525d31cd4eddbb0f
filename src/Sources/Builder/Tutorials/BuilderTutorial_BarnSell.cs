/*
 * Walks the player through selling from the barn. It starts only when the barn holds exactly one
 * product entry; otherwise it reports failure at once. Map taps are blocked until the camera has
 * panned to the first barn, a message shows and taps are limited to barns. Then the arrow is
 * placed above it. Static hooks on the barn pop-up and sell pop-up capture each pop-up when
 * created and show the arrow at fixed spots once it opens. Pressing sell reports success. Closing
 * either pop-up, pressing skip or continue, or having no barn reports failure. Teardown hides any
 * captured pop-ups.
 */
using System.Collections.Generic;
using Sources;
using Sources.Builder.Barn;
using Sources.Builder.Barn.Rendering;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.Builder.Tutorials
{
	public class BuilderTutorial_BarnSell
	{
		const float ZOOM_LEVEL = 0.30f;

		readonly Vector2 GIRL_POSITION = new Vector2( 340, 0.0f );

		/// <summary>
		/// Fixed overlay-space point for the arrow while the barn pop-up is open, not derived from
		/// any building.
		/// </summary>
		readonly Vector2 ARROW_POSITION_IN_BARN = new Vector2(200, 200);
		/// <summary>
		/// Fixed overlay-space point for the arrow once the sell pop-up is open.
		/// </summary>
		readonly Vector2 ARROW_POSITION_IN_SELL = new Vector2(280, -155);

		readonly Vector3 FOCUS_CAMERA_MOVE = new Vector3( 1.2f, 0, 0 );
		/// <summary>
		/// Vector2 from a Vector3 literal, so z is dropped. It moves the arrow 10 left and 220 up
		/// from the barn's converted position, e.g. (100, 50) becomes (90, 270).
		/// </summary>
		readonly Vector2 MOVE_ARROW = new Vector3(-10.0f, 220);

		BlockGUI blockGUI;
		Tutorial tutorial;

		ChooseLevelScene scene;
		CallbackSuccess finalCallback;

		IsoInput input;

		Sources.PopUps.BarnPopUp.BarnPopUp barnPopUp;
		Sources.PopUps.BarnPopUp.BarnSellItemMPopUp sellPopUp;

		BarnBuilding barnBuilding;
		/// <summary>
		/// Every barn on the map; any of them may be tapped once isClickAllowed is active, though
		/// only barnBuilding is focused.
		/// </summary>
		List<BarnBuilding> barnBuildings;

		void finishTutorial( bool success )
		{
			// Nulling finalCallback before teardown makes the result report once. If hiding a
			// pop-up in onTutorialFinish raises its close signal, the onCancel reached then
			// returns immediately.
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
			Sources.PopUps.BarnPopUp.BarnPopUp.hookOnPopUpCreated = onBarnPopUpCreated;
			Sources.PopUps.BarnPopUp.BarnPopUp.hookOnPopUpOpened = onBarnPopUpOpened;
			Sources.PopUps.BarnPopUp.BarnSellItemMPopUp.hookOnPopUpCreated = onSellPopUpCreated;
			Sources.PopUps.BarnPopUp.BarnSellItemMPopUp.hookOnPopUpOpened = onSellPopUpOpened;

			barnBuildings = BuilderTutorialUtilities.getBuildingsByType<BarnBuilding>( scene.worldRenderer );
			if ( barnBuildings.Count > 0 )
			{
				barnBuilding = barnBuildings[ 0 ];
			}

			blockGUI = new BlockGUI( scene.gameObject );

			BuilderTutorialUtilities.prepareSceneForTutorialStart( scene, ZOOM_LEVEL );

			// Until showTutorialMessage swaps in isClickAllowed, no map tap passes, so the player
			// cannot open anything before the message appears.
			input.tutorialAllowClick = isClickAllowedBeforeTutorialInit;
		}

		void onTutorialFinish()
		{
			Sources.PopUps.BarnPopUp.BarnPopUp.hookOnPopUpCreated = null;
			Sources.PopUps.BarnPopUp.BarnPopUp.hookOnPopUpOpened = null;
			Sources.PopUps.BarnPopUp.BarnSellItemMPopUp.hookOnPopUpCreated = null;
			Sources.PopUps.BarnPopUp.BarnSellItemMPopUp.hookOnPopUpOpened = null;

			// Only pop-ups captured through the created hooks are hidden; if none appeared, the
			// fields are still null and are skipped.
			if ( barnPopUp != null )
			{
				barnPopUp.hide();
			}
			if ( sellPopUp != null )
			{
				sellPopUp.hide();
			}

			clearOverlays();
			BuilderTutorialUtilities.releaseSceneAfterTutorialEnd( scene );
		}

		#region Stuff

		Vector2 getBarnOnScreenPosition( BarnBuilding building )
		{
			var screenPos = BuilderTutorialUtilities.convertMapToScreenCoordinates(building.transform, input, tutorial.transform);
			return screenPos;
		}

		void highlightBarn()
		{
			var pos = getBarnOnScreenPosition( barnBuilding );
			setTutorialArrowPosition( pos + MOVE_ARROW );
		}

		void setTutorialArrowPosition( Vector2 pos )
		{
			Transform arrowPrefab = tutorial.content.tutorialArrow.transform;
			arrowPrefab.localPosition = pos;

			arrowPrefab.gameObject.SetActive( true );
		}

		bool isClickAllowedBeforeTutorialInit( IsoTransform tr )
		{
			// Rejects every tapped transform, whatever it is.
			return false;
		}

		bool isClickAllowed( IsoTransform tr )
		{
			// True only when the tapped transform is the parent objectTransform of some barn in
			// the list; an empty list rejects everything.
			foreach ( var building in barnBuildings )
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

			tutorial.content.girl.label.text = Translation._("Let's sell some wheat now!");

			tutorial.content.showTutorialArrow = false;
			tutorial.content.tutorialArrow.gameObject.SetActive( false );

			// Taps are widened to barns only after the message exists, so opening the barn pop-up
			// cannot run before the overlay its hooks rely on.
			input.tutorialAllowClick = isClickAllowed;
		}

		void onBarnPopUpCreated( Sources.PopUps.BarnPopUp.BarnPopUp newBarnPopUp )
		{
			barnPopUp = newBarnPopUp;
			barnPopUp.signalOnClose.AddListener( onCancel );

			// Hides the upgrade button so the barn pop-up offers only the path toward selling.
			barnPopUp.upgrateButton.gameObject.SetActive(false);
			setTutorialArrowPosition( ARROW_POSITION_IN_BARN );
			tutorial.content.setTutorialArrowAngle( 0 );

			// The guide and arrow are hidden while the pop-up is created. onBarnPopUpOpened shows
			// the arrow again at the position set just above.
			tutorial.content.girl.gameObject.SetActive(false);
			tutorial.content.tutorialArrow.gameObject.SetActive( false );
		}

		void onSellPopUpCreated( Sources.PopUps.BarnPopUp.BarnSellItemMPopUp newSellPopUp )
		{
			sellPopUp = newSellPopUp;
			sellPopUp.signalOnClose.AddListener( onCancel );
			// The sell signal's int argument is ignored; any sell press counts as success.
			sellPopUp.signalOnSellClick.AddListener( (int arg0) =>
			{
				onSuccess();
			} );

			setTutorialArrowPosition( ARROW_POSITION_IN_SELL );
			tutorial.content.setTutorialArrowAngle( 0 );

			// Hidden until onSellPopUpOpened, matching the barn pop-up's create-then-open
			// sequence.
			tutorial.content.tutorialArrow.gameObject.SetActive( false );
		}

		void onBarnPopUpOpened()
		{
			tutorial.content.tutorialArrow.gameObject.SetActive( true );
		}

		void onSellPopUpOpened()
		{
			tutorial.content.tutorialArrow.gameObject.SetActive( true );
		}

		System.Collections.IEnumerator showTutorial( CallbackVoid callback )
		{
			showTutorialMessage();

			yield return null;
			// Waits two frames after building the overlay before computing the arrow position from
			// its transform.
			yield return null;

			callback();
		}

		void focusOnBarnAndShowTutorial( CallbackVoid callback )
		{
			// No barn on the map, or barnBuilding was never set, so the tutorial cancels
			// immediately and reports false.
			if ( barnBuilding == null )
			{
				Debug.LogWarning( "Can't focus on Barn" );
				onCancel();
				return;
			}

			// The overlay is created only when the camera pan completes.
			input.setCameraPosition( barnBuilding.parent.screenPosition + FOCUS_CAMERA_MOVE, true, () =>
			{
				scene.StartCoroutine( showTutorial( callback ) );
			} );
		}

		System.Collections.IEnumerator step1HighlightField()
		{
			onTutorialStart();

			yield return null;

			focusOnBarnAndShowTutorial( highlightBarn );
		}

		void start()
		{
			// Must be set before the coroutine, because onTutorialStart assigns the click filter
			// on input.
			input = scene.worldRenderer.input;

			scene.StartCoroutine( step1HighlightField() );
		}

		#endregion

		static bool canStartTutorial()
		{
			// Exactly one entry is required: an empty barn and a barn with two or more entries
			// both refuse the tutorial.
			return BarnManager.Instance.getProductsInBarn().Count == 1;
		}

		public static void startTutorial( CallbackSuccess callback )
		{
			if (!canStartTutorial())
			{
				// Reports failure without building an instance, so no hooks, scene preparation or
				// teardown take place.
				callback(false);
				return;
			}

			var tutor = new BuilderTutorial_BarnSell()
			{
				scene = GameScene.activeScene as ChooseLevelScene,
				finalCallback = callback,
			};

			tutor.start();
		}
	}
}
