namespace Game.Tests;

using System.Linq;
using System.Reflection;
using Sources.Economics.Boosters;
using UnityEngine;
using Xunit;

// The level tutorials (LevelTutorial_*, registered in LevelScene.Tutorials) on LevelScene opened as the game opens it
// (StartTests' first launch and map), the player's moves made by touch on the board (MouseInput). The name puts them with the
// start tests, first in the process (StartTestsFirst): the game can start only before Match3Tests registers the features.
public class LevelTutorialStartTests : GameTestBase
{
    private static T startTests<T>(string name, params object[] args) =>
        (T)typeof(StartTests).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

    private static Tutorial[] overlays() => Object.FindObjectsOfType<Tutorial>();

    // A touch pressed on one cell and dragged to the next, in the frame of the board's input.
    private static void touch(LevelScene level, Point from, Point to)
    {
        Transform input = level.user_input.transform;
        Vector3 a = input.TransformPoint(level._animation.pointToPoint((Vector2)from)), b = input.TransformPoint(level._animation.pointToPoint((Vector2)to));
        UICamera.Press(level.user_input.gameObject, a);
        UICamera.Drag(b - a, b);
        UICamera.Release();
    }

    private static void touchAnyMove(LevelScene level)
    {
        GameMove move = level.manager.findMoves.getAllPossibleMoves().First();
        touch(level, move.swipe, move.to);
    }

    [Fact]
    public void LevelOneTutorialLetsOnlyItsMoveThroughThenCirclesTheAimsUntilContinue()
    {
        LevelScene level = startTests<LevelScene>("firstLaunch");
        ShuffleMatch3Core core = level.manager;
        Assert.True(Engine.RunUntil(() => overlays().Length == 1, 600));

        GameMove other = core.findMoves.getAllPossibleMoves().First(m => m.swipe.x != 3 && m.to.x != 3);
        touch(level, other.swipe, other.to);
        Assert.Equal(20, core.game_status.moves);

        touch(level, new Point(3, 6), new Point(3, 5));
        Assert.Equal(19, core.game_status.moves);
        Assert.True(Engine.RunUntil(() => overlays().Any(o => o.overlay.uipanel.baseClipRegion.z > 0), 600));

        overlays().Last().content.girl.continueButton.signalOnClick.Invoke();
        Assert.True(Engine.RunUntil(() => overlays().Length == 0, 300));
        touchAnyMove(level);
        Assert.Equal(18, core.game_status.moves);
    }

    [Fact]
    public void ShovelTutorialCirclesTheShovelThenLetsItClearOnlyTheChainedPiece()
    {
        startTests<LevelScene>("firstLaunch");
        Assert.True(Engine.RunUntil(() => overlays().Length == 1, 600));
        for (int id = 1; id < 9; id++)
            LevelManager.Instance.setLevelScore(id, 100, 0);
        LevelManager.Instance.openChooseLevelScene();
        Assert.True(Engine.RunUntil(() => GameScene.activeScene is ChooseLevelScene && GameScene.activeScene.isActive, 600));
        Engine.Run(300);
        LevelScene level = startTests<LevelScene>("playFromMap", GameScene.activeScene, 9);
        Table table = level.manager.algorithm.table;
        Assert.True(Engine.RunUntil(() => overlays().Any(o => o.overlay.uipanel.baseClipRegion.z > 0), 600));

        var shovel = level.panel.boosterPanel.getBoosterButton(Booster.Bomb);
        Assert.True(shovel.isUnlimited);
        shovel.signalOnClick.Invoke(Booster.Bomb);
        Engine.Run(60);
        int below = table.getCell2(0, 3).fruit.ID;
        touch(level, new Point(0, 3), new Point(0, 3));
        Assert.Equal(below, table.getCell2(0, 3).fruit.ID);

        touch(level, new Point(0, 4), new Point(0, 4));
        Assert.Equal(0, table.getCell2(0, 4).activeLayers.Values.Sum());
        Assert.Equal(24, level.manager.game_status.moves);
        Assert.True(Engine.RunUntil(() => overlays().Length == 0, 600));
    }

    // Each lesson on its level (LevelScene.Tutorials), opened from the map as the next level (the earlier ones scored): the
    // lesson's moves are touched, each matches (spends a move), and the lesson ends. 13: the tractor, then its cell; 28: any moves.
    [Fact]
    public void EachLessonPlaysThroughOnItsLevel()
    {
        // The lesson's level, its moves (from, to), the cell that holds the feature it teaches.
        var lessons = new (int level, Point[] moves, Point? at)[]
        {
            (2, new[] { new Point(2, 3), new Point(2, 2), new Point(3, 1), new Point(2, 1) }, null),
            (11, new[] { new Point(2, 2), new Point(2, 3) }, new Point(2, 1)), (13, null, null), (14, new[] { new Point(2, 5), new Point(3, 5) }, new Point(2, 2)),
            (19, new[] { new Point(0, 2), new Point(1, 2) }, new Point(1, 1)), (24, new[] { new Point(1, 3), new Point(1, 4), new Point(1, 5), new Point(1, 4) }, new Point(1, 3)),
            (28, null, null), (31, new[] { new Point(4, 1), new Point(4, 2) }, new Point(4, 0)), (36, new[] { new Point(0, 5), new Point(1, 5) }, new Point(1, 4)),
            (83, new[] { new Point(2, 7), new Point(2, 6) }, new Point(2, 8)), (155, new[] { new Point(2, 2), new Point(2, 3) }, new Point(1, 2)),
        };
        startTests<LevelScene>("firstLaunch");
        Assert.True(Engine.RunUntil(() => overlays().Length == 1, 600));
        int scored = 1;
        foreach (var (id, moves, at) in lessons)
        {
            for (; scored < id; scored++)
                LevelManager.Instance.setLevelScore(scored, 100, 0);
            Sources.Economics.Lives.LifeManager.Instance.makeLivesFull();
            LevelManager.Instance.openChooseLevelScene();
            Assert.True(Engine.RunUntil(() => GameScene.activeScene is ChooseLevelScene && GameScene.activeScene.isActive, 600));
            Engine.Run(300);
            LevelScene level = startTests<LevelScene>("playFromMap", GameScene.activeScene, id);
            Assert.True(Engine.RunUntil(() => overlays().Length > 0, 600), "no lesson on " + id);
            Engine.Run(120);
            int left = level.manager.game_status.moves;
            Assert.Equal(id == 28, level.manager.game_status.tasks.multitask);
            if (at is Point p)
            {
                Cell cell = level.manager.algorithm.table.getCell(p);
                Assert.True(cell.activeLayers.Values.Sum() > 0 || cell.fruit.type != StandartFruitType.Normal, "no feature at " + p + " on " + id);
            }
            if (id == 13)
            {
                Table table = level.manager.algorithm.table;
                level.panel.boosterPanel.getBoosterButton(Booster.Stripes).signalOnClick.Invoke(Booster.Stripes);
                Engine.Run(120);
                int hit = table.getCell2(1, 0).fruit.ID;
                touch(level, new Point(1, 4), new Point(1, 4));
                Engine.Run(240);
                Assert.DoesNotContain(table.cells, c => c?.fruit != null && c.fruit.ID == hit);
            }
            // Each move is touched when the board is still (a cascade can run for seconds). A step that comes at the end of its
            // move's animation is seen then: a board reshuffled after the move (no moves left) ends a second animation, which
            // can take the lesson on before the next touch, and a long cascade can win the level (28: the fox needs a score of 30).
            bool still = true, stepShown = false;
            int ends = 0;
            level._animation.signalAnimationStarted.AddListener(() => still = false);
            level._animation.signalAnimationFinished.AddListener(() => { still = true; if (ends++ == 0) stepShown = overlays().Length > 0; });
            for (int i = 0; i < (id == 28 ? 2 : moves?.Length / 2 ?? 0); i++)
            {
                Assert.True(Engine.RunUntil(() => still && level.manager.findMoves.getAllPossibleMoves().Count > 0
                    && (overlays().Length > 0 || i > 0 && stepShown), 6000), "no step " + i + " on " + id);
                if (overlays().Length == 0 || level.manager.gameRunner.isGameEnd())
                    break;
                ends = 0;
                stepShown = false;
                if (id == 28)
                    touchAnyMove(level);
                else
                    touch(level, moves[2 * i], moves[2 * i + 1]);
                Assert.True(--left == level.manager.game_status.moves, "step " + i + " on " + id + " matched nothing");
                Engine.Run(240);
            }
            Assert.True(Engine.RunUntil(() => overlays().Length == 0, 6000), "lesson on " + id + " not ended");
        }
    }
}
