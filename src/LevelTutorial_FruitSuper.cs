/*
 * Teaches the rainbow super vegetable in two guided moves, and only while the static shown flag is
 * still false. Tutorial() passes IsTimeForTutorial along with startTutorial. startTutorial sets
 * shown before building the instance, so every later check returns false. Within a run, the
 * animation of step1's move opens step2, and step2's finished animation calls passed().
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.Platform.Analytics;

//*******************************************
// Tutorial for the rainbow super vegetable
//*******************************************
public class LevelTutorial_FruitSuper : LevelTutorial
{
    private const string TutorialID = "LevelTutorial_FruitSuper";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, IsTimeForTutorial); }

    private LevelTutorial_FruitSuper (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( onSwipe );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

        step1(); 
    }

    private int movesMade;

    private void onSwipe() {
        movesMade++;
        hideOverlay();
        if (movesMade == 1) FirstSession.logFirstSessionStep(FirstSessionEvent.Level5_Move1);
    }
    
    private void onAnimationEnd() {
        if (!ended) {
            if (tutorial_status.getStep() == 1) step2();
                else if (tutorial_status.getStep() == 2) passed();
        }
    }


    private void step1() {
        tutorial_status.startTutorial();
        Point p1 = new Point(2, 4);
        Point p2 = new Point(2, 3);
        // With the target (2, 3), the listed cells make five in row 3 from x 0 to 4.
        GameMove move = new GameMove(p1, p2, new List<Point>() { new Point(0, 3), new Point(1, 3), new Point(3, 3), new Point(4, 3)});
        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.Top;
        config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
        Tutorial tutorial = createMoveOverlay (Translation._("Match 5 vegetables in a row."), move, config);
        
        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );
        
        showMoveOverlay ( tutorial, move );
    }
    
    private void step2() {
        tutorial_status.moveToStep(2);
        // This move ends on (2, 3), the same cell where step 1's move ended, and its list of cells
        // is empty.
        GameMove move = new GameMove(new Point(2, 2), new Point(2, 3), new List<Point>(), true, true);
        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.UpperEdge;
        config.textBlockDesign = TutorialTextBlockDesign.NoContinueButton;
        Tutorial tutorial = createMoveOverlay (Translation._("Combine the Rainbow Vegetable with any other vegetable."), move, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );

        showMoveOverlay ( tutorial, move );
    }
    /// <summary>
    /// Static, so every instance shares it and it is not reset when a new level scene starts the
    /// tutorial.
    /// </summary>
    private static bool shown = false;


    private static void startTutorial(LevelScene scene) {
        shown = true;
        LevelTutorial_FruitSuper tut = new LevelTutorial_FruitSuper(scene);
        tut.start();
    }

    /// <summary>
    /// Ignores the scene: the answer depends only on whether startTutorial has run.
    /// </summary>
    private static bool IsTimeForTutorial(LevelScene scene) { return !shown; }
}
