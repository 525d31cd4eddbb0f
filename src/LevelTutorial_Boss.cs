/*
 * Runs a two-step boss-fight tutorial that circles parts of the aims panel instead of board moves.
 * start blocks the UI, hides the overlay on swipes, routes finished animations to onAnimationEnd
 * and shows step1. After that the step counter picks step2 or passed(). Both steps let a click on
 * the dark overlay skip.
 */
using UnityEngine;
using Sources.Platform.Analytics;

//*******************************************
// Tutorial on boss fight
//*******************************************
public class LevelTutorial_Boss : LevelTutorial
{
    private const string TutorialID = "28-Level";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

    private LevelTutorial_Boss (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( hideOverlay );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

        step1(); 
    }
    
    /// <summary>
    /// Reached from a finished animation or, in step 1, from the Continue button; at step 2 it ends
    /// the tutorial with passed().
    /// </summary>
    private void onAnimationEnd() {
        if (!ended) {
            if (tutorial_status.getStep() == 1) step2();
                else if (tutorial_status.getStep() == 2) passed();
        }
    }


    private void step1() {
        tutorial_status.startTutorial ();

        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.Center;
        config.textBlockDesign = TutorialTextBlockDesign.WithContinueButtonRight;
        config.skipOnBlackOverlayClick = true;
        CircleConfig circle_config = CircleConfig.createOval(getCenterPosition( level_scene.panel.aims.aimPlace.gameObject ), new Vector2(130, 200));
        Tutorial tutorial = createCircleOverlayStatic (level_scene,
            level_scene.levelTutorialCircle,
            Translation._("This fox wanna steal our animals from the farm."),
            circle_config, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        // Continue goes through onAnimationEnd instead of skip, so while the step is still 1 it
        // opens step2 rather than ending the tutorial.
        tutorial.signalContinueTutorialClick.AddListener ( onAnimationEnd );

        showMoveOverlay ( tutorial, null );
    }


    private void step2() {
        tutorial_status.moveToStep(2);
        
        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.UpperEdge;
        config.textBlockDesign = TutorialTextBlockDesign.WithContinueButtonRight;
        config.skipOnBlackOverlayClick = true;
        // The oval is wide and flat, 150 by 70, to frame the boss aims background, unlike the 130
        // by 200 oval of step 1.
        CircleConfig circle_config = CircleConfig.createOval(getCenterPosition( level_scene.panel.aims.bossAimsBackground.gameObject ), new Vector2(150, 70));
        Tutorial tutorial = createCircleOverlayStatic (level_scene,
            level_scene.levelTutorialCircle,
            Translation._("Let's throw this fruits and the fox will run away!"),
            circle_config, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        // In this last step Continue ends the tutorial through skip, the same as the skip button.
        tutorial.signalContinueTutorialClick.AddListener ( skip );
        
        showMoveOverlay ( tutorial, null );
    }


    private static void startTutorial(LevelScene scene) {
        LevelTutorial_Boss tut = new LevelTutorial_Boss(scene);
        tut.start();
    }
}
