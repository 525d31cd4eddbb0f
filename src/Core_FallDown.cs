/*
 * Plans how fruits fall into empty cells after detonations, including diagonal slides and portals
 * that link one cell to a distant one. init precomputes, for every point, the next point down, up
 * and diagonally, plus the neighbouring cells and a move level that orders points from the bottom
 * of each falling chain upward. fallDown walks the levels bottom-up and builds a FallDownMovement
 * path for each fruit that can move, or for a new fruit from a spawn cell. It fills the
 * destination cell at once so later fruits see it occupied, times each path point with constant
 * acceleration, and queues the move on the algorithm's task planner. It returns how many fruits
 * moved; callers repeat until that count is zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Path and timing of one falling fruit. segments splits the path wherever the direction changes or
/// a portal is crossed, and each new segment begins with the last point of the previous one.
/// </summary>
public class FallDownMovement
{
    public Fruit moveFruit = null;
    public Fruit newFruit = null;
    public Point newFruitPoint;
    public Point finalPoint;
    public Point startPoint;
    public Timeframe fullTime;
    public bool lastDiagonal = false;
    public bool _smoothly_appearing = false;

    public List<List<Point>> segments = new List<List<Point>>();
    public List<Timeframe> segmentsTiming = new List<Timeframe>();
    /// <summary>
    /// Indices of segments that end at a portal entry.
    /// </summary>
    public List<int> portalSegment = new List<int>();

    /// <summary>
    /// Time window per path point, merged across the whole path and handed to the task planner.
    /// </summary>
    public Dictionary<Point, Timeframe> pointDelays = new Dictionary<Point, Timeframe>();

    /// <summary>
    /// Merges with any window already stored for the point, so the point keeps the earliest start
    /// and the latest end. Example: [100,100] followed by [50,200] gives [50,200].
    /// </summary>
    public void addPointTimeframe(Point p, Timeframe newTimeframe)
    {
        Timeframe oldTimeFrame = new Timeframe();
        if (pointDelays.TryGetValue(p, out oldTimeFrame))
        {
            oldTimeFrame.from = Math.Min(oldTimeFrame.from, newTimeframe.from);
            oldTimeFrame.to = Math.Max(oldTimeFrame.to, newTimeframe.to);
        }
        else
        {
            oldTimeFrame = newTimeframe;
        }

        pointDelays[p] = oldTimeFrame;
    }

}

public class Core_FallDown
{
    private Algorithm algorithm;
    private ShuffleMatch3Core core;

    /// <summary>
    /// Acceleration in cells per second squared; getFallDuration uses it to turn a fall height in
    /// cells into milliseconds.
    /// </summary>
    public const float ACCELERATION = 40f;

    public const int FinishFallingTime = 180;
    public const int PortalScaleTime = 100;
    
    const int DelayBeforeNextAnimation = 36;

    /// <summary>
    /// Bit flags. A direction set may hold Left and Right together, while the direction functions
    /// return Down on its own.
    /// </summary>
    const int Direction_Down = 1;
    const int Direction_Left = 2;
    const int Direction_Right = 4;
    const int Direction_LeftRight = Direction_Left | Direction_Right;

    /// <summary>
    /// portals maps a portal entry to its exit; portalsInverted maps each exit back to its entry.
    /// </summary>
    private Dictionary<Point, Point> portals; // From Point to Point
    private Dictionary<Point, Point> portalsInverted;

    /// <summary>
    /// Fall heights above this many cells use a linear tail instead of the square-root curve.
    /// </summary>
    const int MAX_LEVEL = 5;
    /// <summary>
    /// Counter that alternates the choice when both diagonals are open.
    /// </summary>
    int LeftRight = 0;

    private delegate int PossibleDirection(Point p);

    /// <summary>
    /// Next point in each direction, or null when the target cell is missing or not showable. Down
    /// and up follow portals; diagonals starting from a portal entry are null.
    /// </summary>
    private readonly Dictionary<Point, PointPtr> nextDown = new Dictionary<Point, PointPtr>();
    private readonly Dictionary<Point, PointPtr> nextTop = new Dictionary<Point, PointPtr>();
    private readonly Dictionary<Point, PointPtr> nextLeft = new Dictionary<Point, PointPtr>();
    private readonly Dictionary<Point, PointPtr> nextRight = new Dictionary<Point, PointPtr>();

    /// <summary>
    /// Plain horizontal neighbour cells, null at portal exits; the move-down pass requires a
    /// blocker here before it allows a diagonal slide.
    /// </summary>
    private readonly Dictionary<Point, Cell> leftNeighboor = new Dictionary<Point, Cell>();
    private readonly Dictionary<Point, Cell> rightNeighboor = new Dictionary<Point, Cell>();

    /// <summary>
    /// Cells found at the points of nextDown, nextLeft and nextRight, refreshed by rebuildCache.
    /// </summary>
    private readonly Dictionary<Point, Cell> nextDownCell = new Dictionary<Point, Cell>();
    private readonly Dictionary<Point, Cell> nextLeftCell = new Dictionary<Point, Cell>();
    private readonly Dictionary<Point, Cell> nextRightCell = new Dictionary<Point, Cell>();

    /// <summary>
    /// With ACCELERATION 40 these come to 141 ms for a new fruit's appearance, 500 ms for a
    /// five-cell fall, and 548 - 500 = 48 ms for each further cell.
    /// </summary>
    private readonly static int FruitCreationTime = getFallDuration(0.400f);
    private readonly static int BEFORE_MAX_LEVEL_CELL_TIME = getFallDuration((MAX_LEVEL)*1.0f);
    private readonly static int AFTER_MAX_LEVEL_CELL_TIME = getFallDuration((MAX_LEVEL+1)*1.0f) - getFallDuration((MAX_LEVEL) * 1.0f);
    /// <summary>
    /// Move level of each point, and the inverse: the points of each level, in y-then-x order.
    /// </summary>
    private readonly Dictionary<Point, int> pointsMoveLevels = new Dictionary<Point, int>();
    private readonly List<List<Point>> moveLevels = new List<List<Point>>();

    /// <summary>
    /// Fall duration for each whole height from 0 to moveLevels.Count.
    /// </summary>
    private readonly List<int> fallDurationCache = new List<int>();

    private void fillDirectionMap(Dictionary<Point, PointPtr> map, Point diff, bool continue_portal, bool invertedPortals = false)
    {
        // Rows run up to table.height inclusive. A portal point takes its portal target when
        // continue_portal is set and gets null otherwise. With invertedPortals the exit-to-entry
        // map is used, so nextTop leads from an exit back up to its entry.
        Table table = algorithm.table;
        for (int x = 0; x < table.width; x++)
        {
            for (int y = 0; y <= table.height; y++)
            {
                Point p = new Point(x, y);
                bool isPortal = false;
                if (invertedPortals)
                {
                    isPortal = portalsInverted.ContainsKey(p);
                }
                else
                {
                    isPortal = portals.ContainsKey(p);
                }


                if (isPortal && continue_portal || !isPortal)
                {
                    Point nextPoint = new Point(p.x + diff.x, p.y + diff.y); ;
                    if (isPortal)
                    {
                        if (invertedPortals)
                        {
                            nextPoint = portalsInverted[p];
                        }
                        else
                        {
                            nextPoint = portals[p];
                        }
                    }
                    Cell cell = table.getCell(nextPoint);
                    if (cell != null && cell.showable)
                    {
                        map[p] = new PointPtr(nextPoint);
                    }
                    else
                    {
                        map[p] = null;
                    }
                }
                else
                {
                    map[p] = null;
                }
            }
        }
    }

    private void fillNeighboorMap(Dictionary<Point, Cell> map, Point diff)
    {
        // Cleared first so that no stale points remain. Portal exits get null, so no diagonal
        // blocker is seen beside them.
        map.Clear();

        Table table = algorithm.table;
        for (int x = 0; x < table.width; x++)
        {
            for (int y = 0; y <= table.height; y++)
            {
                Point p = new Point(x, y);

                if (portalsInverted.ContainsKey(p))
                {
                    map[p] = null;
                    continue;
                }


                Point nextPoint = new Point(p.x + diff.x, p.y + diff.y);

                Cell cell = table.getCell(nextPoint);
                map[p] = cell;
            }
        }
    }

    private void fillCellMap(Dictionary<Point, Cell> map, Dictionary<Point, PointPtr> source)
    {
        map.Clear();
        Table table = algorithm.table;
        foreach (var kv in source)
        {
            Point p = kv.Key;
            PointPtr pp = kv.Value;
            if (pp == null)
            {
                map[p] = null;
            }
            else
            {
                map[p] = table.getCell(pp);
            }
        }
    }

    public void rebuildCache()
    {
        // Re-reads neighbour and target cells from the table. The direction maps are not rebuilt
        // here, so they must already be filled.
        fillNeighboorMap(leftNeighboor, new Point(-1, 0));
        fillNeighboorMap(rightNeighboor, new Point(1, 0));
        fillCellMap(nextLeftCell, nextLeft);
        fillCellMap(nextRightCell, nextRight);
        fillCellMap(nextDownCell, nextDown);
    }

    private void buildInvertedPortals()
    {
        // If two entries share one exit, the entry enumerated last wins.
        portalsInverted = new Dictionary<Point, Point>();
        foreach (var v in portals)
        {
            Point p = v.Key;
            Point val = v.Value;
            portalsInverted[val] = p;
        }
    }

    // Same level also has expected level from height
    private int fillUpperMoveLevels(Point first_point)
    {
        // Climbs from first_point and gives consecutive points levels 0, 1, 2 and so on. At a
        // portal exit it jumps to that portal's entry, otherwise it moves one row up, and it stops
        // at the top row. portalCycleTest lets each exit be jumped only once, so a portal loop
        // ends. Returns the number of points labelled; a column of rows 0..8 without portals
        // returns 9.
        int level = 0;
        Point p = first_point;
        bool normalEnd = true;
        int maxY = algorithm.table.height;

        List<Point> portalCycleTest = new List<Point>();

        while (normalEnd)
        {
            pointsMoveLevels[p] = level;
            level++;
            if (portalsInverted.ContainsKey(p) && !portalCycleTest.Contains(p))
            {
                portalCycleTest.Add(p);
                p = portalsInverted[p];
            }
            else
            {
                if (p.y >= maxY)
                {
                    normalEnd = false;
                }
                else
                {
                    p = new Point(p.x, p.y + 1);
                }
            }
        }

        return level;
    }

    private void fillMoveLevels()
    {
        // Each chain starts at the lowest unlabelled point that is not a portal entry, because
        // entries are reached through their exit. moveLevels gets as many lists as the longest
        // chain has points.
        Table table = algorithm.table;
        int maxLevel = 0;
        for (int x = 0; x < table.width; x++)
        {
            for (int y = 0; y <= table.height; y++)
            {
                Point p = new Point(x, y);
                if (portals.ContainsKey(p) || pointsMoveLevels.ContainsKey(p))
                    continue;

                int currentMaxLevel = fillUpperMoveLevels(p);
                if (currentMaxLevel > maxLevel)
                {
                    maxLevel = currentMaxLevel;
                }
            }
        }
        moveLevels.Capacity = maxLevel;
        for (int i = 0; i < maxLevel; i++)
        {
            moveLevels.Add(new List<Point>());
        }

        for (int y = 0; y <= table.height; y++)
        {
            for (int x = 0; x < table.width; x++)
            {
                Point p = new Point(x, y);
                if (pointsMoveLevels.ContainsKey(p))
                {

                    int level = pointsMoveLevels[p];
                    moveLevels[level].Add(p);
                }
            }
        }
    }

    private void initDirectionAndLevels()
    {
        // The order matters: rebuildCache reads the direction maps, and fallDurationCache is sized
        // from moveLevels.
        fillMoveLevels();

        fillDirectionMap(nextLeft, new Point(-1, -1), false);
        fillDirectionMap(nextRight, new Point(1, -1), false);
        fillDirectionMap(nextDown, new Point(0, -1), true);
        fillDirectionMap(nextTop, new Point(0, 1), true, true);

        rebuildCache();

        for (int i = 0; i <= moveLevels.Count; i++)
        {
            fallDurationCache.Add(getFallDuration(i));
        }
    }

    static private int getFallDuration(float height)
    {
        // Computes t = sqrt(2h / a) seconds, in milliseconds; for h = 1 that is sqrt(0.05) * 1000,
        // rounded to 224.
        return Mathf.RoundToInt(Mathf.Sqrt(height * 2 / Core_FallDown.ACCELERATION) * 1000);
    }

    private int getFallDurationCached(int height)
    {
        // Negative heights count as 0. Above MAX_LEVEL the time grows linearly, so height 7 gives
        // 500 + 2 * 48 = 596.
        if (height < 0)
        {
            height = 0;
        }
        if (height > MAX_LEVEL)
        {
            return BEFORE_MAX_LEVEL_CELL_TIME + (height - MAX_LEVEL) * AFTER_MAX_LEVEL_CELL_TIME;
        }

        if (height < fallDurationCache.Count)
        {
            return fallDurationCache[height];
        }
        return getFallDuration(height);
    }

    private int getFallDurationBetween(int lowerLevel, int heightLevel)
    {
        // Time to fall from lowerLevel to heightLevel for a fall that began at rest; from 1 to 3
        // this is 387 - 224 = 163 ms.
        return getFallDurationCached(heightLevel) - getFallDurationCached(lowerLevel);
    }

    public void init(ShuffleMatch3Core newCore)
    {
        algorithm = newCore.algorithm;
        core = newCore;
        // portalsInverted must exist before the levels and direction maps are built, since both
        // read it.
        var ext_info = core.level_info.getExtensionInfo<ShuffleMatch3Core_LevelInfo>(ShuffleMatch3Core_LevelInfo.ID);

        portals = ext_info.portals;
        buildInvertedPortals();
        initDirectionAndLevels();
    }

    // Mark with fruitSpawn as a cell that will add a fruit at start
    public void markCustomFruitSpawnsCells()
    {
        if (algorithm != null)
        {
            Dictionary<Point, RandomFruitCreator> fruitSpawns = algorithm.fallDownCustomFruitSpawns;
            if (fruitSpawns != null)
            {
                foreach (var v in fruitSpawns.Keys)
                {
                    Cell cell = algorithm.table.getCell(v);
                    if (cell != null)
                    {
                        cell.fruitSpawn = true;
                        cell._smoothly_appearing = true;
                    }
                }
            }
        }
    }

    private int getPossibleDirectionMoveDown(Point p)
    {
        // A straight fall wins whenever it is possible. A diagonal is allowed only when its target
        // can be filled and the cell beside the fruit on that side blocks falling, so fruits slide
        // around obstacles instead of leaving open columns.
        if (Cell.canFallInto(nextDownCell[p]))
        {
            return Direction_Down;
        }

        int returnValue = 0;
        if(Cell.canFallInto(nextLeftCell[p]) && Cell.isBlockingFalling(leftNeighboor[p]))
        {
            returnValue |= Direction_Left;
        }
        if (Cell.canFallInto(nextRightCell[p]) && Cell.isBlockingFalling(rightNeighboor[p]))
        {
            returnValue |= Direction_Right;
        }
        
        
        return returnValue;
        
        
    }

    private int getPossibleDirectionDiagonal(Point p)
    {
        // The diagonal pass accepts any open diagonal target, without the blocker rule.
        if (Cell.canFallInto(nextDownCell[p]))
        {
            return Direction_Down;
        }
        int returnValue = 0;
        if (Cell.canFallInto(nextLeftCell[p]))
        {
            returnValue |= Direction_Left;
        }
        if (Cell.canFallInto(nextRightCell[p]))
        {
            returnValue |= Direction_Right;
        }
        return returnValue;
    }

    private bool prepairFruitForMovement(FallDownMovement info, Point p, Cell cell)
    {
        // A spawn cell produces a new fruit that starts at the spawn point, and the method fails
        // if no fruit is created. Otherwise the cell's fruit is lifted out, leaving the cell empty
        // so the path can pass through or end there. An empty cell gives false.
        if (cell.fruitSpawn)
        {
            info._smoothly_appearing = cell._smoothly_appearing;
            Fruit move_fruit = core.fruitSpawn.createFallDownFruit(cell, p);
            if (move_fruit != null)
            {
                info.newFruit = move_fruit;
                info.newFruitPoint = p;
                info.moveFruit = move_fruit;
                return true;
            }
            return false;
        }
        else
        {
            if (cell.fruit != null)
            {
                info.moveFruit = cell.fruit;
                cell.fruit = null;
                return true;
            }
        }
        return false;
    }

    // Get one of multiple passed in directions
    // Can return 0 -> no directions are possible
    private int chooseDirection(int possible_directions)
    {
        // When both diagonals are open, successive calls alternate Left, Right, Left through
        // LeftRight (an even count picks Left); a single direction is returned unchanged.
        if (possible_directions == Direction_Down)
        {
            return possible_directions;
        }
        if (possible_directions == Direction_LeftRight)
        {
            int d = LeftRight++;
            if (d % 2 == 0)
            {
                return Direction_Left;
            }
            return Direction_Right;
        }
        return possible_directions;
    }

    private FallDownMovement createMovement(Point p, Cell cell, int possible_directions, PossibleDirection fn_getPossibleDirections)
    {
        // Follows the direction function step by step from p until no direction is open or the map
        // has no next point. If the first step fails, the path is only p and the fruit returns to
        // its own cell.
        FallDownMovement info = new FallDownMovement();

        if (!prepairFruitForMovement(info, p, cell))
        {
            return null;
        }

        Builder builder = new Builder(this, info, p); // only for building

        while (possible_directions != 0)
        {
            int currentDirection = chooseDirection(possible_directions); // pick one of multiple
            var reachedPoint = builder.addDirection(currentDirection);

            if (reachedPoint != null)
            {
                possible_directions = fn_getPossibleDirections(reachedPoint);
            }
            else
            {
                possible_directions = 0;
            }
        }

        builder.finish();
        // Set final one so we already block it for other cubes
        Point endPoint = info.finalPoint;
        Cell end_Cell = algorithm.table.getCell(endPoint);
        Assert.assert(end_Cell.fruit == null, "Final Cell should be empty");
        end_Cell.fruit = info.moveFruit;

        return info;
    }

    public class Builder
    {
        /// <summary>
        /// Groups path points into segments of the movement while createMovement walks the path.
        /// </summary>
        readonly FallDownMovement info;
        List<Point> active_segment;
        Point active_point;
        readonly Core_FallDown parent;
        int last_direction;

        public Builder(Core_FallDown parent, FallDownMovement info, Point start_point)
        {
            this.info = info;
            active_segment = new List<Point>();
            active_segment.Add(start_point);
            this.parent = parent;
            active_point = start_point;
            info.startPoint = start_point;
        }

        private PointPtr getNextPoint(int direction)
        {
            if (direction == Direction_Down)
            {
                return parent.nextDown[active_point];
            }
            if (direction == Direction_Left)
            {
                return parent.nextLeft[active_point];
            }
            if (direction == Direction_Right)
            {
                return parent.nextRight[active_point];
            }
            return null;
        }

        private void finishActiveSegment()
        {
            // The finished segment's last point opens the next segment, so segments share boundary
            // points. More than 1000 segments is taken as a portal cycle: the last segment is
            // logged and an exception is thrown.
            var current = active_segment;
            info.segments.Add(active_segment);
            active_segment = new List<Point>();
            active_segment.Add(current[current.Count - 1]);
            info.lastDiagonal = last_direction != Direction_Down;

            if (info.segments.Count > 1000)
            {
                var cycle = info.segments[info.segments.Count - 1];
                foreach (var p in cycle)
                {
                    Debug.Log("Cycle: " + p);
                }
                throw new System.Exception("Portal Cycle Detected Lev=" + parent.algorithm.level_info.levelId);
            }
        }

        public PointPtr addDirection(int direction)
        {
            PointPtr nextPoint = getNextPoint(direction);//Cached...
            if (nextPoint != null)
            {
                
                // A down step landing on a portal exit closes the segment at the entry, starts a
                // new segment holding the exit, and records the closed segment's index in
                // portalSegment. Otherwise only a change of direction starts a new segment.
                if (direction == Direction_Down && parent.portalsInverted.ContainsKey(nextPoint))
                {
                    finishActiveSegment();
                    active_segment.Add(nextPoint);
                    info.portalSegment.Add(info.segments.Count - 1);
                }
                else
                {
                    if (last_direction == 0 || last_direction == direction)
                    {
                        active_segment.Add(nextPoint);
                    }
                    else
                    {
                        // Split into new animation
                        finishActiveSegment();
                        active_segment.Add(nextPoint);
                    }
                }
                last_direction = direction;
                active_point = nextPoint;
            }

            return nextPoint;
        }

        //Build has end segment set manually and the end point, empty directions will not work
        public void finish()
        {
            // Closes the open segment so that finalPoint becomes its end point.
            finishActiveSegment();
            List<Point> fin = info.segments[info.segments.Count - 1];
            info.finalPoint = fin[fin.Count - 1];
        }
    }

    private void assignTiming(FallDownMovement info)
    {
        // Times the path as one continuous accelerating fall. currentHeightLevel keeps counting
        // across segments, by each segment's full length including its shared first point, so
        // speed carries over. Each point's window starts when the fruit leaves the previous point.
        // A straight three-point segment from level 0 gives windows [0,0], [0,0] and [224,224] and
        // lasts 387 ms.
        int current_time = 0;
        current_time = 0;

        int currentHeightLevel = 0;

        for (int k = 0; k < info.segments.Count; k++)
        {
            var segment = info.segments[k];
            bool firstSegment = (k == 0);
            int start_time = current_time;
            for (int j = 0; j < segment.Count; j++)
            {
                Point p = segment[j];
                int duration = 0;
                int accumulatedHeight = getFallDurationBetween(currentHeightLevel, currentHeightLevel + j);
                //FIRST IS Divider
                if (!firstSegment && j == 0)
                {
                    duration = accumulatedHeight;
                    if (info.portalSegment.Contains(k - 1))
                    {
                        duration = accumulatedHeight * 2;
                    }
                }
                //First point is from the next level (second has portal)
                if (j > 0)
                {
                    // If the point above p is not the previous path point, the fruit arrived
                    // diagonally or through a portal, so that upper point also gets a zero-length
                    // window at this time.
                    Point lastPoint = segment[j - 1]; //Same as  p == new Point(p.x, p.y+1)
                    PointPtr topPoint = nextTop[p];
                    if (topPoint != null && !(lastPoint.Equals(topPoint)))
                    {
                        info.addPointTimeframe(topPoint, new Timeframe(start_time, start_time));
                    }
                }
                info.addPointTimeframe(p, new Timeframe(start_time, start_time + duration));
                start_time = current_time + accumulatedHeight;
            }

            int durationSegment = getFallDurationBetween(currentHeightLevel, currentHeightLevel + segment.Count);
            currentHeightLevel += segment.Count;
            info.segmentsTiming.Add(new Timeframe(current_time, current_time + durationSegment));
            current_time += durationSegment;
        }

        // A fixed pause after the last segment. The final point's window is stretched to this end,
        // and a spawn point's window gets a further 141 ms for the fruit's appearance. Example:
        // 387 + 36 = 423.
        current_time += DelayBeforeNextAnimation;

        Timeframe finalParameters = info.pointDelays[info.finalPoint];
        finalParameters.to = current_time;
        info.addPointTimeframe(info.finalPoint, finalParameters);

        if (info.newFruit != null)
        {
            Timeframe spawnFruitTime = info.pointDelays[info.newFruitPoint];
            spawnFruitTime.to += FruitCreationTime;
            info.addPointTimeframe(info.newFruitPoint, spawnFruitTime);
        }

        info.fullTime = new Timeframe(0, current_time);
    }

    private bool fallPointDown(Point p, FallDownMovement info)
    {
        // A null movement means nothing moved and gives false. Otherwise the move is queued as a
        // MoveFruitDown state change lasting fullTime.to, starting at the smallest delay the
        // planner allows over all the points it touches.
        if (info != null)
        {
            assignTiming(info);

            int minDrawDelay = algorithm.taskPlanner.getMinStartDelayDictionary(info.pointDelays);
            algorithm.taskPlanner.addTaskWidthDelayAndCustomTimeframes(minDrawDelay, StateChange.create(CoreStates.MoveFruitDown, p, info.fullTime.to, 0, 0, info, true), info.pointDelays);
            return true;
        }
        return false;
    }

    //Can return with 0 on bad level
    private int fallFromLevel(int y, PossibleDirection directions)
    {
        // The level is rescanned while it holds a spawn cell and the last scan moved something, so
        // a spawn cell keeps feeding fruits into the space below until nothing more fits.
        int pointsFell = 0;
        bool unCompletedLevel = false;
        Table table = algorithm.table;
        var pointsMoveLevel = moveLevels[y];
        int timesFilled = 0;
        do
        {
            unCompletedLevel = false;
            timesFilled = 0;
            foreach (Point p in pointsMoveLevel)
            {
                Cell cell = table.getCell(p);
                if (Cell.canFallDown(cell))
                {
                    int direction = directions(p);
                    if (direction != 0)
                    {
                        FallDownMovement info = createMovement(p, cell, direction, directions);
                        if (fallPointDown(p, info))
                        {
                            pointsFell++;
                            timesFilled++;
                        }
                    }
                }
                if (cell.fruitSpawn)
                {
                    unCompletedLevel = true;
                }
            }
        } while (unCompletedLevel && timesFilled != 0) ; // we stop this at 0 Filled

        return pointsFell;
    }

    //To optimise top down
    private int fallDown2(PossibleDirection directions, int start_from)
    {
        int diagonals = 0;
        for (int i = start_from; i < moveLevels.Count; i++)
        {
            diagonals += fallFromLevel(i, directions);
        }
        return diagonals;
    }

    public int fallDown()
    {
        // Straight falls run first, from level 1 upward. Each level is then tried diagonally, and
        // any diagonal move triggers another straight pass from that level so the holes it left
        // above get filled. The returned total is the loop condition in Core_Detonation.
        int pointsFell = 0;
        //Bus Driver Algorithm 
        //0.1.2... We calculate with move down first -> level 0.5.1.1
        pointsFell += fallDown2(getPossibleDirectionMoveDown, 1);
        
        //0.1.2... Diagonal is only concerned with diagonals, we stop as soon as it diagonal and set diagonals as true on it -> level 0.1.1.0

        for (int i = 1; i < moveLevels.Count; i++)
        {
            int diagonals = fallFromLevel(i, getPossibleDirectionDiagonal);
            if (diagonals > 0)
            {
                pointsFell += diagonals;
                pointsFell += fallDown2(getPossibleDirectionMoveDown, i); // diagonals -> fill holes
            }
        }
        return pointsFell;
    }

    // Move Bus driver style
    // 0. From each empty cell look up in the map which cell will move for this cell , if has assigned timeframe, skip.
    // 1. If no move. Calculate the one. 
    // 2. Return
    public void getDelaysOverPoint(Point initalPoint, Dictionary<Point, int> pointDelays, int pauseBeforeStart)
    {
        // Walks upward from initalPoint through nextTop, back through portals as well, and asks
        // the planner for the earliest delay of each point. It stops at the top or at the first
        // point already in pointDelays; initalPoint itself is not added.
        Point touched = initalPoint;
        PointPtr currentTop = nextTop[touched];

        while (currentTop != null)
        {
            touched = currentTop;
            if (pointDelays.ContainsKey(touched))
            { // We already have a known Frame
                break;
            }
            pointDelays[touched] = algorithm.taskPlanner.getMinDelayForPoint(touched, pauseBeforeStart);
            currentTop = nextTop[touched];
        }
    }
}
