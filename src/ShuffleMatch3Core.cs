/*
 * Registers the core match-3 feature, reads levels for it and builds playable games.
 * CoreShuffleMatch3 creates the state tags and state ids used by the core and supplies three level
 * readers that fill LevelInfo from JSON. It also adds one ShuffleMatch3Core extension to the
 * algorithm. ShuffleMatch3Core owns the sub-modules, passes itself to each in init, and forwards
 * animation-end callbacks, user input and a pre-animation hook to them. createGame works on a
 * clone of the level, builds the Algorithm around it and returns its core with status and boosters
 * set. startGame then starts aims, the game runner and animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sources.Economics.Boosters;

public class CoreShuffleMatch3 : Feature {
    public const string FeatureName = "CoreShuffleMatch3";

    /// <summary>
    /// Null until init runs.
    /// </summary>
    public static StateId   stateId = null;
    public static int       StateZone;

    /// <summary>
    /// Tags are made first because every createState takes one; code reading CoreStates or
    /// CoreStateTags needs this to have run.
    /// </summary>
    public override void init() {
        StateId her             = StateId.create();
        stateId                 = her;
        StateZone               = her.zone;

        CoreStateTags.Swipe         = her.createTag();
        CoreStateTags.FallingSystem = her.createTag();
        CoreStateTags.Score         = her.createTag();
        CoreStateTags.Shuffle       = her.createTag();
        CoreStateTags.Aims          = her.createTag();

        CoreStates.SwipeForward     = her.createState(CoreStateTags.Swipe);
        CoreStates.SwipeBackward    = her.createState(CoreStateTags.Swipe);

        CoreStates.MoveFruitDown    = her.createState(CoreStateTags.FallingSystem);

        CoreStates.ShowScore        = her.createState(CoreStateTags.Score);
        CoreStates.FlyPlacedFruit   = her.createState(CoreStateTags.Score);

        CoreStates.ShufflePoint     = her.createState(CoreStateTags.Shuffle);
        CoreStates.ShuffleInfo      = her.createState(CoreStateTags.Shuffle);

        CoreStates.AimShow          = her.createState(CoreStateTags.Aims);
        CoreStates.AimCollect       = her.createState(CoreStateTags.Aims);
        CoreStates.AimHide          = her.createState(CoreStateTags.Aims);

        CoreStates.ShowShine        = her.createState(CoreStateTags.Shine);		
    }

    /// <summary>
    /// A new ShuffleMatch3Core is made on each call, so each algorithm gets its own core and
    /// sub-modules.
    /// </summary>
    public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level) {
        List<AlgorithmExtension>	result	= new List<AlgorithmExtension>();
        result.Add(new ShuffleMatch3Core());
        return result;
    }







    private void readCommonInfo(LevelInfo self, JSONObject level_info) {
        // The score array holds the three star thresholds in order, at indexes 0 to 2.
        JSONArray score		= level_info.getArray("score");

        self.starScore1		= score.getInt(0);
        self.starScore2		= score.getInt(1);
        self.starScore3		= score.getInt(2);

        self.moves			= level_info.getInt("moves");
        self.background		= level_info.getString("background");
    }

    private void readTable(LevelInfo self, JSONObject level_info) {
        JSONArray   size			= level_info.getArray("size");

        int         width			= size.getInt(0);
        int         height			= size.getInt(1);

        Table       newTable		= new Table(width, height);
        string      direction		= level_info.getString("direction");

        // Falls back to TopToBottom when the key is absent or the string is not a TableDirection
        // member name.
        if (direction != null && Enum.IsDefined(typeof(TableDirection), direction)) {
            newTable.direction	= (TableDirection)Enum.Parse(typeof(TableDirection), direction);
        }
        else {
            newTable.direction	= TableDirection.TopToBottom;
        }

        self.table				= newTable;

        JSONArray   table		= level_info.getArray("table");

        // JSON rows run top first: with height 9, y 0 reads row 8, so the last JSON row becomes y
        // 0.
        for (int y = 0; y < height; y++) {
            JSONArray	row = table.getArray(height - y - 1);
            for (int x = 0; x < width; x++) {
                Cell	cell	= newTable.getCell2(x, y);
                int		value	= row.getInt(x);

                // Any positive value makes the cell showable; zero or negative leaves it
                // untouched.
                if (value > 0) {
                    cell.showable	= true;
                }
            }
        }

        // The spawn and emptyStart arrays are optional; when a key is absent, no cells are marked
        // for it.
        JSONArray   spawn = level_info.getArray("spawn");
        if (spawn != null) {
            readSpawnCells(ref self.table, spawn);
        }

        JSONArray   empty_start = level_info.getArray("emptyStart");
        if (empty_start != null) {
            readEmptyStartCells(self.table, empty_start);
        }
    }

    private void readSpawnCells(ref Table table, JSONArray spawn_points) {
        int count = spawn_points.Count;

        for (int i = 0; i < count; i++) {
            JSONArray spawn_point = spawn_points.getArray(i);
            if (spawn_point != null) {
                // The first element of each entry is the [x, y] pair; a null entry or pair is
                // skipped.
                JSONArray ponts = spawn_point.getArray(0);
                
                if (ponts != null) {
                    // Marks the cell one row above the given y, so [3, 8] flags cell (3, 9); cells
                    // for which getCell2 returns null are skipped.
                    Cell        cell = table.getCell2(ponts.getInt(0), ponts.getInt(1) + 1);
                    if (cell != null) { 
                        cell.fruitSpawn							= true;
                        cell._smoothly_appearing	= true;
                    }
                }
            }
        }
    }

    private void readEmptyStartCells(Table table, JSONArray empty_start_array) {
        int count = empty_start_array.Count;

        for (int i = 0; i < count; i++) {
            JSONArray   empty_start = empty_start_array.getArray(i);
            if (empty_start != null) {
                JSONArray   p   = empty_start.getArray(0);
                if (p != null) {
                    // Unlike spawn points, y is used as given.
                    Cell        cell = table.getCell2(p.getInt(0), p.getInt(1));
                    if (cell != null) {
                        cell.emptyStart = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each portal is [[fromX, fromY], [toX, toY]] and is stored under its source point; a repeated
    /// source keeps the last target.
    /// </summary>
    private void readPortals(LevelInfo self, JSONObject level_info) {
        if (level_info.hasKey("portals")) {
            ShuffleMatch3Core_LevelInfo detected_level_info    = self.getExtensionInfo<ShuffleMatch3Core_LevelInfo>(ShuffleMatch3Core_LevelInfo.ID);

            JSONArray   array   = level_info.getArray("portals");
            for(int i = 0, count = array.Count; i < count; i++) {
                JSONArray   portal  = array.getArray(i);
                JSONArray   from    = portal.getArray(0);
                JSONArray   to      = portal.getArray(1);

                Point       key     = new Point(from.getInt(0), from.getInt(1));
                Point       value   = new Point(to.getInt(0), to.getInt(1));

                detected_level_info.portals[key] = value;
            }
        }
    }

    /// <summary>
    /// Three readers: common values, then the table with its spawn and empty-start cells, then
    /// portals.
    /// </summary>
    public override List<LevelReader> getLevelReaders() {
        List<LevelReader>	result	= new List<LevelReader>();

        result.Add(new LevelReader(readCommonInfo));
        result.Add(new LevelReader(readTable));
        result.Add(new LevelReader(readPortals));

        return result;
    }
}

/// <summary>
/// Level data owned by the core: preset fruits by point, fruit colors and portal links; ID is
/// allocated once, when the class is first used.
/// </summary>
public class ShuffleMatch3Core_LevelInfo {
    public static int ID = LevelInfo.getExtensionID();

    public Dictionary<Point, Fruit>     fruits          = new Dictionary<Point, Fruit>();
    public List<int>                    fruitColors     = new List<int>();
    public Dictionary<Point, Point>     portals         = new Dictionary<Point, Point>();

    public ShuffleMatch3Core_LevelInfo() {}
}

public class ShuffleMatch3Core : AlgorithmExtension {
	/// <summary>
	/// Assigned once by AlgorithmExtension.assignExtensionID when the class is first used; getId
	/// returns it.
	/// </summary>
	public static int ID = AlgorithmExtension.assignExtensionID();


    /// <summary>
    /// Set by createGame after the Algorithm is built, not by init.
    /// </summary>
    public GameStatus		game_status;

    public LevelInfo                    level_info;
    public ShuffleMatch3Core_LevelInfo  extension_level_info;

    public SignalVoid		signalSwipe             = new SignalVoid();
    public SignalVoid		signalWin               = new SignalVoid();
    public SignalVoid		signalLose              = new SignalVoid();
    public SignalVoid       signalLoseNoMoves       = new SignalVoid();
    public SignalVoid	    signalBonusScoreAdded   = new SignalVoid();

    /// <summary>
    /// The sub-modules exist from construction but are only wired to the core in init.
    /// </summary>
    public Core_Swipe				swipe			= new Core_Swipe();
    public Core_Detonation			detonation		= new Core_Detonation();
    public Core_FruitSpawn			fruitSpawn		= new Core_FruitSpawn();
    public Core_Boosters			boosters		= new Core_Boosters();
    public Core_Input				input			= new Core_Input();
    public Core_GameRunner			gameRunner		= new Core_GameRunner();
    public Core_Shuffle				shuffle			= new Core_Shuffle();
    public Core_FindMoves			findMoves		= new Core_FindMoves();
    public Core_FallDown			fallDown		= new Core_FallDown();
    public Core_FindFigures			findFigures		= new Core_FindFigures();
    public Core_CalculateDetonation	calculateDetonation	= new Core_CalculateDetonation();
    public Core_Aims				aims			= new Core_Aims();
    public Core_FruitPlacement		fruitPlacement	= new Core_FruitPlacement();
    public Core_Solver              solver          = new Core_Solver();

    public ShuffleMatch3Core() {}

    /// <summary>
    /// Only boosters, gameRunner and swipe receive this callback.
    /// </summary>
    public override void onAnimationCalculationEnded() {
        boosters.onAnimationCalculationEnded();
        gameRunner.onAnimationCalculationEnded();
        swipe.onAnimationCalculationEnded();
    }

    public override void init() {
        // level_info and extension_level_info are set before any of the sub-module init calls run.
        level_info  = algorithm.level_info;
        extension_level_info    = level_info.getExtensionInfo<ShuffleMatch3Core_LevelInfo>(ShuffleMatch3Core_LevelInfo.ID);

        swipe.init(this);
        detonation.init(this);
        fruitSpawn.init(this);
        boosters.init(this);
        input.init(this);
        gameRunner.init(this);
        shuffle.init(this);
        findMoves.init(this);
        fallDown.init(this);
        findFigures.init(this);
        calculateDetonation.init(this);
        aims.init(this);
        solver.init(this);
        fruitPlacement.init(this);
    }

    /// <summary>
    /// Table serialisation is done entirely by fruitSpawn.
    /// </summary>
    public string serializeTable() {
        return fruitSpawn.serializeTable();
    }

    public override List<AnimationExtension> getAnimationExtensions() {
        List<AnimationExtension>	result	= new List<AnimationExtension>();
        result.Add(new SwipeTask());
        result.Add(new FallDownAnimation());
        result.Add(new ScoreAnimation());
        result.Add(new EndLevelAnimation());
        result.Add(new ShuffleAnimation());
        result.Add(new AimsAnimation());
        return result;
    }

    public override void setUserInput(UserInput user_input){
        ShuffleMatch3Input	userInput   = user_input as ShuffleMatch3Input;

        // The as cast yields null for other input types, and the Unity object check then skips
        // them, as it does a destroyed input.
        if (userInput) {
            input.setUserInput(userInput);
        }
    }

    public override List<TimedCallback> hooksBeforeAnimationStart() {
        List<TimedCallback> r = new List<TimedCallback>();

        // aims supplies the only hook run before animations start.
        r.Add(new TimedCallback(aims.hookBeforeAnimationStart));

        return r;
    }

    public static ShuffleMatch3Core createGame(LevelInfo level, List<Booster> starting_boosters) {
        // Play runs on the clone, not on the level passed in.
        LevelInfo		levelCopy		= level.clone();

        Table			table			= levelCopy.table;
        GameStatus		status			= new GameStatus();

        status.setLevelInfo(levelCopy);
        Algorithm		algorithm		= new Algorithm(table, levelCopy);
        // The core is fetched from the new Algorithm, then given its status and starting boosters.
        ShuffleMatch3Core	core			= algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
        core.game_status					= status;
        
        core.boosters.setStartingBooster(starting_boosters);

        return core;
    }

    public void startGame() {
        // Called after createGame; aims start before the runner prepares the game, and animation
        // is initialised last.
        aims.startGame();
        gameRunner.prepareForGame();
        algorithm.animation.init();
    }

    //-------------------------------------	AlgorithmExtension	---------------------------------------

    public override int getId() {
        return ID;
    }
}
