/*
 * Drives the match-3 core without graphics. start builds a game from a LevelInfo, attaches
 * ConsoleAnimation and EmptyInput, turns the core's win, lose, no-moves, bonus and swipe signals
 * into fields, and waits for the first finished animation. board turns a text picture into level
 * JSON, so a test can set up an exact small position, and aim supplies a one-task aims block.
 * swipe and shovel each make one move and wait for the next finished animation, which is the only
 * clock the tests use.
 */
namespace Game.Tests;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sources.Economics.Boosters;
using Sources.Economics.Coins;
using UnityEngine;
using Xunit;

// The match-3 board through ShuffleMatch3Core, headless (ConsoleAnimation + EmptyInput), on the levels of
// Resources/collections/json/col1 and on small boards written here.
public class Match3Tests : GameTestBase
{
    /// <summary>
    /// start replaces core. finished counts completed animations and is the value waitAnimation
    /// watches.
    /// </summary>
    private ShuffleMatch3Core core;
    private int finished;
    /// <summary>
    /// Set by the core's signals and never cleared by start, so a test that starts a second game
    /// clears any flag it reads again.
    /// </summary>
    private bool won, lost, noMoves, bonus, swiped;

    public Match3Tests()
    {
        // Match3Config.init registers the features; a null stateId is taken as the sign that it
        // has not run yet in this process.
        if (CoreShuffleMatch3.stateId == null)
        {
            Match3Config.init();
        }
        // A fixed seed makes refills and shuffles repeat from run to run.
        UnityEngine.Random.InitState(7);
    }

    private Table table => core.algorithm.table;
    private static int color(string name) => Fruit.colorFromString(name);
    /// <summary>
    /// x counts from the left and y from the bottom row, as board writes it. On Rows, the 'R' in
    /// the last text row, column 3, is (3,0).
    /// </summary>
    private Fruit fruit(int x, int y) => table.getCell2(x, y).fruit;
    /// <summary>
    /// Sum of every layer count on the cell: 0 means every layer on it has gone.
    /// </summary>
    private static int layers(Cell cell) => cell.activeLayers.Values.Sum();

    // Rows top first: R G B Y V = colours, the Specials below, # = a cell without a predefined fruit, . = no cell.
    private static readonly Dictionary<char, string> Specials = new Dictionary<char, string>
    {
        { 'T', "[\"Green\",\"Timer\",\"Timer2\"]" }, { 'C', "[\"Red\",\"Collect1\"]" }, { 'M', "[\"Red\",\"MoveDown1\"]" },
        { 'H', "[\"Blue\",\"Chameleon1\"]" }, { 'Q', "[\"Red\",\"MysteryCell\"]" },
        { 'S', "[\"Spiral\",\"Spiral\"]" }, { 'E', "[\"BeeColor\",\"Bee\"]" },
    };

    /// <summary>
    /// Table rows are written top first, with 1 for a cell and 0 for '.'. Each colour or Specials
    /// letter becomes a predefined fruit at [x, h-1-row], so the top text row has the highest y: in
    /// Rows the 'R' at text row 3, column 3 becomes [[3,0],["Red"]]. '#' makes a cell with no
    /// predefined fruit. extra is appended raw after tasks, so it begins with a comma.
    /// </summary>
    private static LevelInfo board(string[] rows, int moves, string tasks, string extra = "")
    {
        int h = rows.Length, w = rows[0].Length;
        var names = new Dictionary<char, string> { { 'R', "Red" }, { 'G', "Green" }, { 'B', "Blue" }, { 'Y', "Yellow" }, { 'V', "Violet" } };
        var table = rows.Select(r => "[" + string.Join(",", r.Select(c => c == '.' ? "0" : "1")) + "]");
        var fruits = new List<string>();
        for (int row = 0; row < h; row++)
            for (int x = 0; x < w; x++)
                if (names.ContainsKey(rows[row][x]) || Specials.ContainsKey(rows[row][x]))
                    fruits.Add("[[" + x + "," + (h - 1 - row) + "]," + (Specials.TryGetValue(rows[row][x], out string s) ? s : "[\"" + names[rows[row][x]] + "\"]") + "]");
        string json = "{\"score\":[30,60,90],\"moves\":" + moves + ",\"size\":[" + w + "," + h + "],\"table\":[" + string.Join(",", table)
            + "],\"fruits\":[\"Red\",\"Green\",\"Blue\",\"Yellow\"],\"predefinedFruits\":[" + string.Join(",", fruits) + "],\"tasks\":" + tasks + extra + "}";
        return new LevelInfo(100, new JSONObject(json), 1);
    }

    /// <summary>
    /// One aim with its quantity and, when given, a taskTag such as a colour name.
    /// </summary>
    private static string aim(string task, int quantity, string tag = null)
    {
        return "{\"multitask\":false,\"maxActive\":1,\"list\":[{\"quantity\":" + quantity + ",\"task\":\"" + task + "\""
            + (tag == null ? "" : ",\"taskTag\":\"" + tag + "\"") + "}]}";
    }

    /// <summary>
    /// The animation and the input are attached, and every listener is wired, before either
    /// startGame call. The first board animation is therefore counted, and start returns only once
    /// it has finished.
    /// </summary>
    private void start(LevelInfo level, params Booster[] boosters)
    {
        core = ShuffleMatch3Core.createGame(level, new List<Booster>(boosters));
        var go = new GameObject("board");
        var animation = go.AddComponent<ConsoleAnimation>();
        core.gameRunner.setAnimation(animation);
        core.algorithm.setUserInput(go.AddComponent<EmptyInput>());
        animation.signalAnimationFinished.AddListener(() => finished++);
        core.signalWin.AddListener(() => won = true);
        core.signalLose.AddListener(() => lost = true);
        core.signalLoseNoMoves.AddListener(() => noMoves = true);
        core.signalBonusScoreAdded.AddListener(() => bonus = true);
        core.signalSwipe.AddListener(() => swiped = true);
        core.startGame();
        core.gameRunner.startGame();
        waitAnimation();
    }

    private void waitAnimation()
    {
        // Waits for a finish later than the count at call time, and fails after 3000 frames.
        int before = finished;
        Assert.True(Engine.RunUntil(() => finished > before, 3000));
    }

    private void swipe(int x1, int y1, int x2, int y2)
    {
        // The return value is ignored. A swap that matches nothing is swapped back, and that also
        // ends an animation, so the wait still returns.
        core.swipe.swipe(new Point(x1, y1), new Point(x2, y2));
        waitAnimation();
    }

    /// <summary>
    /// One token per entry of table.cells, '_' where there is no fruit. Equal snapshots mean no
    /// fruit moved or changed colour or type.
    /// </summary>
    private string snapshot()
    {
        var sb = new StringBuilder();
        foreach (Cell c in table.cells)
            sb.Append(c.fruit == null ? "_" : c.fruit.color + ":" + c.fruit.type).Append(' ');
        return sb.ToString();
    }

    // 5x4: swapping (3,1) and (3,0) lines up the reds (1,1),(2,1),(3,1); (0,3)<->(1,3) matches nothing.
    private static readonly string[] Rows = { "GBRGB", "RRBRY", "YRRGB", "GBGRY" };

    // The best move, but first a move that clears a cell under a move-down piece, as a player brings the pieces down.
    private GameMove playerMove()
    {
        // The fruit type ids of the two move-down pieces.
        var pieces = new[] { "MoveDown1", "MoveDown2" }.Select(Fruit.typeFromString).ToList();
        var under = new List<Point>();
        // For each such piece, every cell below it in its column, down to y 0, is collected as a
        // target.
        table.forEach((cell, p) =>
        {
            if (cell?.fruit != null && pieces.Contains(cell.fruit.type))
                under.AddRange(Enumerable.Range(0, p.y).Select(y => new Point(p.x, y)));
        });
        // Moves are sorted by descending score. The first one whose detonations touch a target
        // cell wins; with none, the best-scoring move is taken.
        var moves = core.findMoves.getAllPossibleMoves().OrderByDescending(g => g.score).ToList();
        return moves.FirstOrDefault(m => m.detonate != null && m.detonate.Any(under.Contains)) ?? moves.First();
    }

    // Every level of GeneratedScore's collections opens through LevelManager (colN), is won by a player (playerMove) given
    // three times its moves, so that any refill or shuffle wins, and each feature that Match3Config registers stands on some level.
    [Fact]
    public void EveryLevelLoadsFromItsCollectionIsWonByPlayAndEveryFeatureStandsOnALevel()
    {
        // Every id from 1 to last must load with moves, a third-star score and at least one aim.
        // Then last+1 must return null, so the ids form one unbroken range.
        int last = LevelManager.Instance.getGameLastLevelId();
        Assert.True(last >= 155);
        Assert.Contains(10, LevelManager.Instance.hardLevels);
        var levels = new List<LevelInfo>();
        for (int id = 1; id <= last; id++)
        {
            LevelInfo level = LevelManager.Instance.getLevelById(id);
            Assert.True(level != null && level.moves > 0 && level.starScore3 > 0 && level.tasks.aimParts.Count > 0, "level " + id);
            levels.Add(level);
            // start does not reset these flags, so each level clears them here.
            won = lost = noMoves = false;
            start(level.clone());
            // The move count is tripled after start, overriding what the level loaded, and the
            // loop stops at the same number or as soon as a flag is set.
            core.game_status.moves = 3 * level.moves;
            for (int m = 0; m < 3 * level.moves && !won && !lost && !noMoves; m++)
            {
                GameMove move = playerMove();
                int before = finished;
                core.swipe.swipe(move.swipe, move.to);
                // A cascade fed by the tap spawners' special fruits (level 103) can run for a minute of game time.
                if (!Engine.RunUntil(() => finished > before, 6000))
                    break;
            }
            // A level lost, left without moves, or stopped by a cascade timeout fails here.
            Assert.True(won, "level " + id + " not won");
        }
        Assert.Null(LevelManager.Instance.getLevelById(last + 1));

        // The registered features are read by reflection. There must be exactly 57, and each must
        // return at least one algorithm extension for some level; a null list counts as none.
        var features = (List<Feature>)typeof(FeatureManager).GetField("_features", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(FeatureManager.Instance);
        Assert.Equal(57, features.Count);
        Assert.All(features, f => Assert.True(levels.Any(l => f.getAlgorithmExtensions(l.clone())?.Count > 0), f.GetType().Name + " on no level"));
    }

    // A level read at once (getLevelById) while the preload of its collection is under way: the preload still finishes.
    [Fact]
    public void CollectionPreloadFinishesWhenTheLevelWasReadMeanwhile()
    {
        // Clearing the static instance makes the next access build a new LevelManager, so the
        // preload starts from a new manager.
        typeof(LevelManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        bool done = false;
        LoadingTaskExecutor.execute(LevelManager.Instance.getPreloadLevelsLoadingTask(new[] { 1 }), () => done = true);

        // This read happens before any engine frame runs, while the preload task is still pending.
        Assert.NotNull(LevelManager.Instance.getLevelById(1));
        Assert.True(Engine.RunUntil(() => done, 600));
    }

    // The two-move lessons: on level 2 the 4-match (2,3)>(2,2) makes a striped fruit, then (3,1)>(2,1) matches it; on level 24
    // the three bees matched by (1,3)>(1,4) leave honey, then (1,5)>(1,4) matches over it. The second move matches whatever the refill.
    [Fact]
    public void TwoMoveLessonsSecondMoveMatchesWhateverTheRefill()
    {
        for (int seed = 1; seed <= 12; seed++)
        {
            start(LevelManager.Instance.getLevelById(2));
            // The seed is set after start, so only the refills that follow the moves depend on it.
            UnityEngine.Random.InitState(seed);
            swipe(2, 3, 2, 2);
            // The 4-match leaves a Line fruit at (2,2), the cell the swipe moved to.
            Assert.Equal(StandartFruitType.Line, fruit(2, 2).type);
            swipe(3, 1, 2, 1);
            // Level 2 opens with 20 moves, so two matching moves leave 18; a second swap that
            // matched nothing would leave 19.
            Assert.Equal(18, core.game_status.moves);

            start(LevelManager.Instance.getLevelById(24));
            UnityEngine.Random.InitState(seed);
            swipe(1, 3, 1, 4);
            Assert.Equal(1, table.getCell2(0, 4).getLayer(HoneyFeature.LayerId));
            swipe(1, 5, 1, 4);
            // Level 24 opens with 25 moves; two are spent, and no layer stays on (1,4).
            Assert.Equal(23, core.game_status.moves);
            Assert.Equal(0, layers(table.getCell2(1, 4)));
        }
    }

    [Fact]
    public void PredefinedFruitGivenByColourOnlyIsNormal()
    {
        // predefinedFruits [[x,y],["Red"]]: the type and the direction are optional (StandartCombinations reader).
        start(LevelManager.Instance.getLevelById(1));
        Assert.Equal(color("Red"), fruit(3, 6).color);
        Assert.Equal(StandartFruitType.Normal, fruit(3, 6).type);
    }

    [Fact]
    public void MatchingSwipeDetonatesRefillsSpendsAMoveAndCountsTheAim()
    {
        start(LevelManager.Instance.getLevelById(1));
        AimPart red = core.game_status.tasks.aimParts[0];
        Assert.Equal(20, core.game_status.moves);

        // On level 1, (3,6)<->(3,5) makes a red match.
        swipe(3, 6, 3, 5);

        Assert.True(swiped);
        Assert.Equal(19, core.game_status.moves);
        // The red aim must have dropped by at least 3 from 8; a cascade can take more.
        Assert.True(red.remaining <= 8 - 3);
        Assert.All(table.cells.Take(table.width * table.height), c => Assert.NotNull(c.fruit));
        Assert.False(won || lost);
        Assert.NotEmpty(core.findMoves.moves);
    }

    [Fact]
    public void NonMatchingSwipeIsSwappedBackAndCostsNoMove()
    {
        // (0,3)<->(1,3) turns the top row into B G R G B. Neither that row nor columns 0 and 1
        // then hold three alike, so nothing matches.
        start(board(Rows, 5, aim("AimFruits", 3, "Red")));
        string before = snapshot();

        swipe(0, 3, 1, 3);

        Assert.Equal(before, snapshot());
        // The swap back costs nothing: the count stays at 5.
        Assert.Equal(5, core.game_status.moves);
    }

    [Fact]
    public void LevelIsWonWhenTheAimIsDoneThenTheEndBonusScores()
    {
        start(board(Rows, 10, aim("AimFruits", 3, "Red")));

        // Swapping the G at (3,1) with the R at (3,0) makes row 1 Y R R R B. Three reds meet the
        // aim of 3 in one move: 10 moves become 9 and the level is won.
        swipe(3, 1, 3, 0);

        Assert.True(won);
        Assert.False(lost);
        Assert.Equal(9, core.game_status.moves);

        core.gameRunner.addBonusScore();
        Assert.True(Engine.RunUntil(() => bonus, 3000));
        Assert.InRange(core.calculateDetonation.calculatedScore, 1, 150);
    }

    [Fact]
    public void LevelIsLostWhenTheMovesRunOut()
    {
        // An aim of 30 reds cannot be met in one move, so spending the only move loses.
        start(board(Rows, 1, aim("AimFruits", 30, "Red")));

        swipe(3, 1, 3, 0);

        Assert.Equal(0, core.game_status.moves);
        Assert.True(lost);
        Assert.False(won);
        // After the loss a further swipe is refused and returns false.
        Assert.False(core.swipe.swipe(new Point(0, 3), new Point(1, 3)));
    }

    [Fact]
    public void BoardWithoutMovesIsShuffled()
    {
        string[] stuck = { "BBRGG", "YGRGR", "RYBBY", "RGBYY", "YYRGB" };
        // The board as written has no move, so start must shuffle it. The move count stays at 10
        // and the no-moves signal does not fire.
        start(board(stuck, 10, aim("AimFruits", 10, "Red")));

        Assert.NotEmpty(core.findMoves.getAllPossibleMoves());
        Assert.False(noMoves);
        Assert.Equal(10, core.game_status.moves);
    }

    [Fact]
    public void StartingBoostersAndExtraMoves()
    {
        // Start_Moves5 adds 5 to level 2's 20 moves. The other two boosters put a bomb, a striped
        // (Line) fruit and a super fruit on the board.
        start(LevelManager.Instance.getLevelById(2), Booster.Start_Moves5, Booster.Start_BombStripe, Booster.Start_Super);

        Assert.Equal(25, core.game_status.moves);
        var types = table.cells.Where(c => c.fruit != null).Select(c => c.fruit.type).ToList();
        Assert.Contains(StandartFruitType.Bomb, types);
        Assert.Contains(StandartFruitType.Line, types);
        Assert.Contains(StandartFruitType.Super, types);

        // Extra moves add on top: 25 + 5 = 30.
        core.gameRunner.addAdditionalMoves(5);
        Assert.Equal(30, core.game_status.moves);
    }

    [Fact]
    public void FruitOfferPlacesSpecialFruits()
    {
        start(LevelManager.Instance.getLevelById(2));
        var offer = new FruitsOffer { placeNearby = true };
        offer.offerFruitTypes.Add(OfferFruitType.Bomb);
        offer.offerFruitTypes.Add(OfferFruitType.Line);

        core.boosters.applyFruitsOffer(offer);

        var types = table.cells.Where(c => c.fruit != null).Select(c => c.fruit.type).ToList();
        Assert.Contains(StandartFruitType.Bomb, types);
        Assert.Contains(StandartFruitType.Line, types);
    }

    // Cells (0,0) and (1,0) are the board's only side-by-side pair: a nearby offer of two fruits takes them.
    [Fact]
    public void FruitOfferPlacesItsFruitsOnTheOnlyNearbyPair()
    {
        // One row of twelve, with cells only where there is a letter. Only x 0 and x 1 are side by
        // side, so a nearby pair has to use them.
        start(board(new[] { "RG.B.Y.R.G.B" }, 10, aim("AimFruits", 30, "Red")));
        var offer = new FruitsOffer { placeNearby = true };
        offer.offerFruitTypes.Add(OfferFruitType.Bomb);
        offer.offerFruitTypes.Add(OfferFruitType.Line);

        core.boosters.applyFruitsOffer(offer);

        var placed = new List<int>();
        // Fruits whose type is not 1 are counted as placed by the offer; their x values must be
        // exactly 0 and 1.
        table.forEach((cell, p) => { if (cell?.fruit != null && cell.fruit.type != 1) placed.Add(p.x); });
        Assert.Equal(new[] { 0, 1 }, placed.OrderBy(x => x));
    }

    [Fact]
    public void ShovelAndTractorBoostersClearCellsAndCostAMove()
    {
        start(LevelManager.Instance.getLevelById(1));
        int shovelled = fruit(0, 0).ID;

        // useBooster arms the shovel (Bomb). The click on a cell then applies it, and that costs a
        // move: 20 becomes 19.
        core.boosters.useBooster(Booster.Bomb);
        core.input.click(new PointPtr(new Point(0, 0)));
        waitAnimation();

        Assert.Equal(19, core.game_status.moves);
        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.ID == shovelled);

        // The IDs of row 3 are taken first, because fruits fall into the cleared cells. The
        // tractor (Stripes) clicked on (3,3) must remove every one of them.
        var row = Enumerable.Range(0, table.width).Select(x => fruit(x, 3).ID).ToList();
        core.boosters.useBooster(Booster.Stripes);
        core.input.click(new PointPtr(new Point(3, 3)));
        waitAnimation();

        Assert.Equal(18, core.game_status.moves);
        Assert.DoesNotContain(table.cells, c => c.fruit != null && row.Contains(c.fruit.ID));
    }

    [Fact]
    public void SolverStatisticsSimulateAMoveOnACopy()
    {
        // Jelly lies under the three reds the swipe clears and one more at (0,0), with an aim of
        // 4.
        start(board(Rows, 10, aim("Jelly", 4), ",\"jelly\":[[[1,1],1],[[2,1],1],[[3,1],1],[[0,0],1]]"));
        string before = snapshot();

        // The simulation leaves the board, the aim, the move count and the statistics mode as they
        // were. It reports that the move would collect 3 jelly.
        SolverMoveStatistics stats = core.solver.getMoveStatistics(new GameMove(new Point(3, 1), new Point(3, 0)));

        Assert.Equal(before, snapshot());
        Assert.Equal(4, core.game_status.tasks.aimParts[0].remaining);
        Assert.Equal(10, core.game_status.moves);
        Assert.Equal(3, Assert.Single(stats.aimStats).collectedByMove);
        Assert.False(core.solver.isSolverStatisticsMode);
    }

    [Fact]
    public void JellyUnderAMatchIsRemovedAndCounted()
    {
        start(board(Rows, 10, aim("Jelly", 4), ",\"jelly\":[[[1,1],1],[[2,1],1],[[3,1],1],[[0,0],1]]"));

        swipe(3, 1, 3, 0);

        // 4 - 3 = 1 jelly left. The jelly at (0,0), away from the match, keeps its layer.
        Assert.Equal(1, core.game_status.tasks.aimParts[0].remaining);
        Assert.Equal(0, layers(table.getCell2(2, 1)));
        Assert.Equal(1, layers(table.getCell2(0, 0)));
    }

    [Fact]
    public void BetonBlocksItsCellAndLosesALayerNextToAMatch()
    {
        // The '#' at (2,2) carries beton with 3 layers. Its cell holds no fruit and cannot be
        // swapped with (2,1).
        string[] rows = { "GBRGB", "RR#RY", "YRRGB", "GBGRY" };
        start(board(rows, 10, aim("AimFruits", 30, "Red"), ",\"beton\":[[[2,2],3]]"));
        Cell beton = table.getCell2(2, 2);
        Assert.Null(beton.fruit);
        Assert.False(core.detonation.isMatchingCombo(new Point(2, 2), new Point(2, 1)));

        swipe(3, 1, 3, 0);

        // The red match at y 1 touches the beton from (2,1) below. The beton loses at least one
        // layer but not all three, and its cell still holds no fruit.
        Assert.InRange(layers(beton), 1, 2);
        Assert.Null(beton.fruit);
    }

    [Fact]
    public void TapSpawningMysteryFruitsEnablesTheirReplacements()
    {
        // MysteryCell's reader runs before Tap's, so enabling the feature must enable its replacement layers too.
        start(board(Rows, 10, aim("AimFruits", 30, "Red"), ",\"tap\":[[[0,3]," + FruitSpawnType.SPAWN_MYSTERY + "]]"));

        Assert.NotNull(core.algorithm.getExtension<Layers_AlgorithmExtension>(BetonFeature.AlgorithmExtensionId));
        Assert.NotNull(core.algorithm.getExtension<Layers_AlgorithmExtension>(GrateFeature.AlgorithmExtensionId));
    }

    [Fact]
    public void ChocolateSpreadsAfterAMoveThatDidNotHitIt()
    {
        // Chocolate sits on the free top-right cell (4,3), which the match does not touch. After
        // the move it has spread to one more cell, so two cells carry a layer.
        string[] rows = { "GBRG#", "RRBRY", "YRRGB", "GBGRY" };
        start(board(rows, 10, aim("AimFruits", 30, "Red"), ",\"chocolate\":[[[4,3],1]]"));

        swipe(3, 1, 3, 0);

        Assert.Equal(2, table.cells.Count(c => layers(c) > 0));
    }

    [Fact]
    public void TimerFruitCountsDownEachMoveAndTurnsNormalAtZero()
    {
        string[] rows = { "GBRGT", "RRBRY", "YRRGB", "GBGRY" };
        start(board(rows, 10, aim("AimFruits", 30, "Red"), ",\"timer1\":{\"probability\":0,\"on_start\":false}"));
        Fruit timer = table.cells.Single(c => c.fruit != null && c.fruit.type == TimerFruitFeature.timerFruitType).fruit;
        // The timer from 'T' starts at 2 and drops by one each move. After the second move no
        // fruit of its type is left.
        Assert.Equal(2, TimerFruit_AlgorithmExtension.getFruitTimerCount(timer));

        swipe(3, 1, 3, 0);
        Assert.Equal(1, TimerFruit_AlgorithmExtension.getFruitTimerCount(timer));

        GameMove next = core.findMoves.getAllPossibleMoves()[0];
        swipe(next.swipe.x, next.swipe.y, next.to.x, next.to.y);
        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.type == TimerFruitFeature.timerFruitType);
    }

    [Fact]
    public void DestroyedCakeHitsTheRingAroundItsAnchor()
    {
        // The cake covers (1..2, 3..4), anchor (1,4); the match below its lower-right cell destroys it.
        string[] rows = { "GBRYGB", "R##GRY", "B##BYG", "YBRGRB", "GYBRGY", "BGYBYG" };
        start(board(rows, 10, aim("AimFruits", 30, "Red"), ",\"multiCake\":[[[[1,4],[2,4],[1,3],[2,3]],1]]"));
        // (0,5) is the top-left corner, in the ring of cells around the anchor (1,4).
        int corner = fruit(0, 5).ID;

        // The R from (3,1) makes reds at (2,2), (3,2) and (4,2); (2,2) lies just below the cake's
        // lower-right cell (2,3).
        swipe(3, 2, 3, 1);

        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.ID == corner);
    }

    // Board features by kind. On Rows, the swipe (3,1)<->(3,0) clears the reds (1,1),(2,1),(3,1).
    // The same with a free cell at the top right (Corner) or beside the match (Side).
    private static readonly string[] Corner = { "GBRG#", "RRBRY", "YRRGB", "GBGRY" }, Side = { "GBRGB", "RRBRY", "YRRG#", "GBGRY" };
    /// <summary>
    /// An aim of 30 reds that one move cannot finish, so the game keeps running after each move.
    /// </summary>
    private static readonly string Reds = aim("AimFruits", 30, "Red");

    [Fact]
    public void FindUnderBearIsCollectedOnceTheMatchBesideItClearsItsCover()
    {
        start(board(Rows, 10, aim("FindUnder", 1), ",\"findUnderLayer\":[[[2,0],1]],\"findUnder\":{\"on_start\":1}"));
        // The bear fruit sits at (2,0) under one cover layer, directly below the matched (2,1).
        // Clearing the cover collects it and wins.
        Assert.Equal(FindUnderFeature.fruitType, fruit(2, 0).type);

        swipe(3, 1, 3, 0);

        Assert.Equal(0, layers(table.getCell2(2, 0)));
        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.type == FindUnderFeature.fruitType);
        Assert.True(won);
    }

    [Fact]
    public void RollOutSpreadsOverTheMatchAndBlackShellGrowsWhenNotHit()
    {
        // Carpet starts on (1,1), one of the three matched reds. The match spreads it to (2,1) and
        // (3,1), so the aim of 3 drops to 1.
        start(board(Rows, 10, aim("RollOut", 3), ",\"rollOut\":[[[1,1],1]]"));
        swipe(3, 1, 3, 0);
        Assert.Equal(1, table.getCell2(2, 1).getLayer(RollOutFeature.LAYER_ID) * table.getCell2(3, 1).getLayer(RollOutFeature.LAYER_ID));
        Assert.Equal(1, core.game_status.tasks.aimParts[0].remaining);

        // The black shell on the free corner (4,3), away from the match, grows from 1 to 2 layers.
        start(board(Corner, 10, Reds, ",\"blackShell\":[[[4,3],1]]"));
        swipe(3, 1, 3, 0);
        Assert.Equal(2, layers(table.getCell2(4, 3)));
    }

    [Fact]
    public void CollectFruitBesideAMatchAndAnimalReachingItsExitAreCollected()
    {
        // The collect fruit 'C' is at (2,2), just above the matched (2,1).
        start(board(new[] { "GBRGB", "RRCRY", "YRRGB", "GBGRY" }, 10, aim("Collect1", 1), ",\"collect1\":{\"probability\":0,\"on_start\":false}"));
        swipe(3, 1, 3, 0);
        Assert.True(won);

        // The animal at (2,3) falls one cell, onto the exit at (2,2).
        won = false;
        start(board(new[] { "GBMGB", "RRBRY", "YRRGB", "GBGRY" }, 10, aim("MoveDown1", 1),
            ",\"moveDownLayer\":[[[2,2],1]],\"moveDown1\":{\"max_on_level\":1,\"max_on_table\":1,\"on_start\":0}"));
        int animal = fruit(2, 3).ID;
        swipe(3, 1, 3, 0);
        Assert.True(won);
        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.ID == animal);
    }

    [Fact]
    public void FullFruitCreatorHitBesideAMatchThrowsThreeFruitsOfItsColour()
    {
        // Three hits fill the creator; the next one throws three yellow fruits (the board and its refills hold none) and it
        // starts filling again. Where they land is random: some may be matched at once, and counted by the aim.
        start(board(new[] { "GBRGB", "RRBRG", "GRRB#", "BGBRG" }, 10, aim("AimFruits", 30, "Yellow"),
            ",\"fruitCreator2\":[[[4,1],3]],\"fruits\":[\"Red\",\"Green\",\"Blue\"]"));

        // Row 1 becomes G R R R #, so the creator at (4,1) is hit from (3,1).
        swipe(3, 1, 3, 0);

        int yellow = table.cells.Count(c => c.fruit != null && c.fruit.color == color("Yellow"));
        // The three thrown yellows are those still on the board plus those the aim took, which is
        // 30 minus the remaining count.
        Assert.Equal(3, yellow + 30 - core.game_status.tasks.aimParts[0].remaining);
        Assert.InRange(layers(table.getCell2(4, 1)), 1, 2);
    }

    [Fact]
    public void ChocolateMakerPutsChocolateBesideItAndRollOutCreatorLeavesCarpetWhenCleared()
    {
        // The maker is on Corner's free cell (4,3). After the move, chocolate is on exactly one of
        // its two board neighbours, (3,3) and (4,2).
        start(board(Corner, 10, Reds, ",\"chocolateMaker\":[[[4,3],1]]"));
        swipe(3, 1, 3, 0);
        int chocolate = core.algorithm.getExtension<Layers_AlgorithmExtension>(ChocolateFeature.AlgorithmExtensionId).rules.layerId;
        Assert.Equal(1, table.getCell2(3, 3).getLayer(chocolate) + table.getCell2(4, 2).getLayer(chocolate));

        // The creator is on Side's free cell (4,1), beside the matched (3,1). Afterwards it keeps
        // a single layer, which is carpet, and holds a fruit again.
        start(board(Side, 10, aim("RollOut", 3), ",\"rollOutCreator\":[[[4,1],1]]"));
        swipe(3, 1, 3, 0);
        Cell creator = table.getCell2(4, 1);
        Assert.Equal(1, creator.getLayer(RollOutFeature.LAYER_ID));
        Assert.Equal(1, layers(creator));
        Assert.NotNull(creator.fruit);
    }

    [Fact]
    public void ColourEaterEatsItsColourAroundItThenJumps()
    {
        // The green eater sits on (6,1); its green neighbour (5,2) is eaten after the move.
        start(board(new[] { "GBRGBYG", "RRBRYGB", "YRRGBYG", "GBGRYBY" }, 10, Reds, ",\"colorEater1\":[[[6,1],1]]"));
        int eaten = fruit(5, 2).ID;

        swipe(3, 1, 3, 0);

        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.ID == eaten);
        // The eater's layer has left (6,1), and exactly one cell carries a layer: the one it moved
        // to.
        Assert.Equal(0, layers(table.getCell2(6, 1)));
        Assert.Equal(1, table.cells.Count(c => layers(c) > 0));
    }

    [Fact]
    public void PortalPassesTheFruitAboveItToItsExit()
    {
        // Text row 2 is all '.', so there are no cells at y 2. The portal links (2,3) above that
        // gap to (2,1) below it.
        start(board(new[] { "GBRGB", "RRBRY", ".....", "YRRGB", "GBGRY" }, 10, Reds, ",\"portals\":[[[2,3],[2,1]]]"));
        int above = fruit(2, 3).ID;

        swipe(3, 1, 3, 0);

        // After (2,1) is cleared, the fruit from (2,3) comes through the portal. Column 1 has no
        // link across the gap, so its cleared (1,1) stays empty.
        Assert.Equal(above, fruit(2, 1).ID);
        Assert.Null(fruit(1, 1));
    }

    [Fact]
    public void ChameleonSwitchesItsColourEachMove()
    {
        // The chameleon 'H' starts Blue at (0,3) and is Orange after one move.
        start(board(new[] { "HBRGB", "RRBRY", "YRRGB", "GBGRY" }, 10, Reds, ",\"chameleon1\":{\"probability\":0,\"on_start\":false}"));
        Assert.Equal(color("Blue"), fruit(0, 3).color);

        swipe(3, 1, 3, 0);

        Assert.Equal(color("Orange"), fruit(0, 3).color);
    }

    [Fact]
    public void TapSpawnsItsFruitsIntoItsColumnOnly()
    {
        start(board(Rows, 20, Reds, ",\"tap\":[[[2,3]," + FruitSpawnType.SPAWN_COLLECT1 + "]]"));
        // Moves are made, up to ten, until a collect fruit appears.
        for (int i = 0; i < 10 && !table.cells.Any(c => c.fruit != null && c.fruit.type == Collect1Feature.FruitTypeId); i++)
        {
            GameMove next = core.findMoves.getAllPossibleMoves()[0];
            swipe(next.swipe.x, next.swipe.y, next.to.x, next.to.y);
        }

        var spawned = Enumerable.Range(0, table.width * table.height).Where(i => table.cells[i]?.fruit?.type == Collect1Feature.FruitTypeId).ToList();
        Assert.NotEmpty(spawned);
        // Cells are indexed row by row with width 5, so index % width is x: index 7 is x 2, the
        // tap's column.
        Assert.All(spawned, i => Assert.Equal(2, i % table.width));
    }

    [Fact]
    public void MysteryFruitHitByAMatchTurnsIntoOneOfItsReplacements()
    {
        // The mystery fruit 'Q' is at (2,0), just below the matched (2,1). After the move it has
        // turned into something else: a layer, or a fruit that is not Normal.
        start(board(new[] { "GBRGB", "RRBRY", "YRRGB", "GBQRY" }, 10, Reds, ",\"mysteryCell\":{\"probability\":0,\"on_start\":false}"));

        swipe(3, 1, 3, 0);

        Cell cell = table.getCell2(2, 0);
        Assert.NotEqual(MysteryCellFeature.FruitTypeId, cell.fruit?.type);
        Assert.True(layers(cell) > 0 || cell.fruit.type != StandartFruitType.Normal);
    }

    /// <summary>
    /// The shovel (Bomb booster) applied to one cell; it waits for the animation and costs a move.
    /// </summary>
    private void shovel(int x, int y)
    {
        core.boosters.useBooster(Booster.Bomb);
        core.input.click(new PointPtr(new Point(x, y)));
        waitAnimation();
    }

    [Fact]
    public void BlockingLayersGoByTheirOwnRules()
    {
        // Grate on a matched cell goes, its fruit with it; gum, shell and the spiral fruit go as neighbours (gum leaves its
        // fruit); rock beside the match stays and goes only when hit itself.
        start(board(new[] { "GBRGB", "R##RY", "SRRGB", "GBGRY" }, 10, aim("Shell", 2),
            ",\"grate\":[[[2,1],1]],\"gum\":[[[4,1],1]],\"shell\":[[[1,2],1]],\"rock\":[[[2,2],1]],\"spiral\":{\"probability\":0,\"on_start\":false}"));
        // The spiral at (0,1) and the gum at (4,1) flank the matched row y 1. The shell at (1,2)
        // and the rock at (2,2) lie above the matched (1,1) and (2,1).
        int gummed = fruit(4, 1).ID, spiral = fruit(0, 1).ID;
        Assert.Equal(SpiralFeature.FruitTypeId, fruit(0, 1).type);

        swipe(3, 1, 3, 0);

        Assert.Equal(0, layers(table.getCell2(2, 1)));
        Assert.Equal(0, layers(table.getCell2(4, 1)));
        Assert.Equal(gummed, fruit(4, 1).ID);
        Assert.Equal(0, layers(table.getCell2(1, 2)));
        // The shell aim of 2 is down to 1.
        Assert.Equal(1, core.game_status.tasks.aimParts[0].remaining);
        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.ID == spiral);
        Assert.Equal(1, layers(table.getCell2(2, 2)));

        // The rock that stayed beside the match goes only when the shovel hits it directly.
        shovel(2, 2);
        Assert.Equal(0, layers(table.getCell2(2, 2)));
    }

    [Fact]
    public void ColourBetonBesideAMatchGoesOnlyWhenTheMatchHasItsColour()
    {
        // No cell above the board spawns (its top row is '.'), so no new fruit falls beside the betons; the cut-off
        // right part always holds a move (swap (7,3) and (7,2)), so the board is never shuffled into a match.
        string[] rows = { ".........", "GBRGB.BYB", "R###Y.YBY", "#RRG#....", "G#GRY...." };
        start(board(rows, 10, Reds, ",\"redBeton\":[[[4,1],1]],\"blueBeton\":[[[0,1],1]],\"greenBeton\":[[[1,0],1]],"
            + "\"yellowBeton\":[[[1,2],1]],\"orangeBeton\":[[[2,2],1]],\"violetBeton\":[[[3,2],1]]"));

        // Row 1 becomes # R R R #, so only the red beton at (4,1) goes.
        swipe(3, 1, 3, 0);

        Assert.Equal(0, layers(table.getCell2(4, 1)));
        // The five betons of other colours next to the red match each keep their one layer.
        foreach (var p in new[] { (0, 1), (1, 0), (1, 2), (2, 2), (3, 2) })
            Assert.Equal(1, layers(table.getCell2(p.Item1, p.Item2)));
    }

    [Fact]
    public void HoneyUnderAMatchIsCountedAndABeeLeavesHoneyWhereItIsHit()
    {
        // The bee 'E' is at (4,0). The honey at (2,1) lies under the match, and the one at (0,3)
        // is away from it.
        start(board(new[] { "GBRGB", "RRBRY", "YRRGB", "GBGRE" }, 10, aim("Honey", 2), ",\"honey\":[[[2,1],1],[[0,3],1]],"
            + "\"beeHoney\":{\"probability\":0,\"on_start\":false}"));

        swipe(3, 1, 3, 0);
        Assert.Equal(0, layers(table.getCell2(2, 1)));
        Assert.Equal(1, core.game_status.tasks.aimParts[0].remaining);

        // Shovelling the bee leaves honey on its cell.
        shovel(4, 0);
        Assert.Equal(1, table.getCell2(4, 0).getLayer(HoneyFeature.LayerId));
    }

    [Fact]
    public void BigFindUnderIsFoundOnlyOnceItsCoverIsGone()
    {
        // The big piece lies under (1..2, 0..1); the match crosses its top half, the cover on (1,0) still shields it.
        start(board(Rows, 10, aim("FindUnderBig", 1), ",\"findUnderBig\":[[[[1,1],[2,1],[1,0],[2,0]],1]],"
            + "\"findUnderBigCover\":[[[1,0],1]]"));
        int big = core.algorithm.getExtension<Layers_AlgorithmExtension>(FindUnderBigFeature.AlgorithmExtensionId).rules.layerId;

        // The match clears (1,1) and (2,1), but the big piece is still there, because the cover on
        // (1,0) shields it; the aim stays at 1.
        swipe(3, 1, 3, 0);
        Assert.NotNull(table.getCell2(2, 1).getMultiLayer(big));
        Assert.Equal(1, core.game_status.tasks.aimParts[0].remaining);

        // One shovel removes the cover on (1,0); a second on (2,0) then clears the big piece and
        // wins.
        shovel(1, 0);
        Assert.Equal(0, table.getCell2(1, 0).getLayer(FindUnderBigCoverLayerFeature.LayerId));
        shovel(2, 0);
        Assert.Null(table.getCell2(2, 1).getMultiLayer(big));
        Assert.True(won);
    }

    [Fact]
    public void PlateTurnsItsFourFruitsAfterAMove()
    {
        // The plate covers (5,3), (5,2), (6,2) and (6,3), listed in that order.
        start(board(new[] { "GBRGBYG", "RRBRYGB", "YRRGBYG", "GBGRYBY" }, 10, Reds, ",\"plate\":[[[[5,3],[5,2],[6,2],[6,3]],1]]"));
        int[] before = { fruit(5, 3).ID, fruit(5, 2).ID, fruit(6, 2).ID, fruit(6, 3).ID };

        swipe(3, 1, 3, 0);

        // Each fruit has moved one place along that order: from (5,3) to (5,2), from (5,2) to
        // (6,2), from (6,2) to (6,3), and from (6,3) to (5,3).
        Assert.Equal(before, new[] { fruit(5, 2).ID, fruit(6, 2).ID, fruit(6, 3).ID, fruit(5, 3).ID });
    }

    [Fact]
    public void FlyingLadybirdsMoveAfterAMoveAndActOnTheCellTheyLeave()
    {
        // Positive: the fruit it leaves is detonated. Negative: the cell it leaves gets a replacement (a layer or a spiral).
        start(board(Rows, 10, Reds, ",\"positiveFlying\":[[[4,3],1]]"));
        // The positive ladybird starts on (4,3), away from the match.
        int left = fruit(4, 3).ID;
        swipe(3, 1, 3, 0);
        // The ladybird has left (4,3), exactly one cell carries its layer, and the fruit it left
        // is gone.
        Assert.Equal(0, layers(table.getCell2(4, 3)));
        Assert.Equal(1, table.cells.Count(c => c.getLayer(core.algorithm.getExtension<Layers_AlgorithmExtension>(PositiveFlyingFeature.AlgorithmExtensionId).rules.layerId) > 0));
        Assert.DoesNotContain(table.cells, c => c.fruit != null && c.fruit.ID == left);

        start(board(Rows, 10, Reds, ",\"negativeFlying\":[[[4,3],1]]"));
        int negative = core.algorithm.getExtension<Layers_AlgorithmExtension>(NegativeFlyingFeature.AlgorithmExtensionId).rules.layerId;
        swipe(3, 1, 3, 0);
        Cell old = table.getCell2(4, 3);
        Assert.Equal(0, old.getLayer(negative));
        Assert.Equal(1, table.cells.Count(c => c.getLayer(negative) > 0));
        // The cell the negative ladybird left holds a replacement: some layer, or a spiral fruit.
        Assert.True(layers(old) > 0 || old.fruit.type == SpiralFeature.FruitTypeId);
    }
}
