/*
 * Shared helper for the combo handlers, built once per algorithm and handed to each of them. It
 * resolves the core extension and the AimFruits task type when it is built, and reports collected
 * aims before fruits are removed. It offers the common steps: erasing a cell, choosing where a
 * special fruit may be placed along a matched line, and creating or placing special fruits. The
 * constructor leaves normalFruit null, so it must be assigned before simpleEraseCell or
 * addCustomFruit runs.
 */
using UnityEngine;

public class ComboUtils
{
    readonly Algorithm algorithm;
    public ShuffleMatch3Core core;
    public Default_NormalFruit normalFruit;

    public const int NormalFruitScore = 0;
    const int MaxCoef = 1;

    public int Task_AimFruits;

    public ComboUtils(Algorithm algorithm)
    {
        this.algorithm = algorithm;
        core = algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
        Task_AimFruits = FeatureManager.Instance.getTaskTypeByName("AimFruits").taskType;
    }

    /// <summary>
    /// Clamps the core's current detonation iteration to at most MaxCoef. With MaxCoef 1, iteration
    /// 0 gives 0 and iteration 5 gives 1; values at or below 1 are returned unchanged.
    /// </summary>
    public int getIterationCoeficient()
    {
        int iteration = core.detonation.currentIteration;
        if (iteration > MaxCoef)
        {
            return MaxCoef;
        }

        return iteration;
    }

    /// <summary>
    /// Erases one cell as part of a figure. It reports an aim for a coloured fruit, removes the
    /// fruit as a normal fruit and clears the cell. It then flags that the detonation must wait for
    /// falling fruits, and hands the point to figure processing with score argument 0.
    /// </summary>
    public void simpleEraseCell(int delay, FigureDetonation info, Point point)
    {
        Cell cell = algorithm.table.getCell(point);
        Fruit fruit = cell.fruit;
        // Colour 0 reports no aim; getRandomFruit creates super fruits with colour 0.
        if (fruit != null && fruit.color != 0)
        {
            core.aims.onAimIsCollected(delay, info, point, Task_AimFruits, fruit.color);
        }

        normalFruit.removePointAsNormalFruit(delay, info, point, cell.fruit, null);
        cell.fruit = null;
        info.waitUntilMovedownDoneBeforeDetonation = true;
        core.calculateDetonation.processFigurePoint(info, point, delay, 0);
    }

    /// <summary>
    /// Inclusive bounds check against the line's rectangle, so it assumes begin is not greater than
    /// end on either axis; the caller passes a normalized line. A point inside the line must also
    /// pass canPlaceFruit.
    /// </summary>
    bool isPointOK(Point test_swipe, Line @where, FigureDetonation info)
    {
        if (test_swipe.x >= @where.begin.x && test_swipe.x <= @where.end.x &&
            test_swipe.y >= @where.begin.y && test_swipe.y <= @where.end.y)
        {
            Fruit fruit = algorithm.table.getCell(test_swipe).fruit;
            if (canPlaceFruit(test_swipe, fruit, info))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True only for an ordinary fruit, meaning not a Line, Bomb, Super or XFour, at a point that
    /// has no replacement already queued in this detonation. A null fruit gives false, so an empty
    /// cell can never receive a special fruit.
    /// </summary>
    public bool canPlaceFruit(Point probe, Fruit fruit, FigureDetonation info)
    {
        if (fruit != null &&
            fruit.type != StandartFruitType.Line &&
            fruit.type != StandartFruitType.Bomb &&
            fruit.type != StandartFruitType.Super &&
            fruit.type != StandartFruitType.XFour)
        {
            return !info.replaceFruitsDuringDetonation.ContainsKey(probe);
        }

        return false;
    }

    /// <summary>
    /// Picks the cell on a straight line where a special fruit is created. The swiped cell is tried
    /// first, then the swipe target, then cells going outward from the middle, right before left.
    /// mode puts points into a frame where the scan runs along x, and each candidate goes back
    /// through mode before the table lookup. For begin.x 2 and end.x 6, middle is 4 and the order
    /// is 4, 5, 3, 6, 2. Returns null if no cell qualifies.
    /// </summary>
    PointPtr findEmptySpaceForSpecialFruitHV(Point.Modifier mode, Line where_line, SwipeInfo last_swipe,
        FigureDetonation info)
    {
        Line line = Line.normalizeLine(where_line);
        Point begin = mode(line.begin);
        Point end = mode(line.end);
        int middle = (begin.x + end.x) / 2;

        if (last_swipe != null)
        {
            if (isPointOK(last_swipe.swipe, line, info))
            {
                return new PointPtr(last_swipe.swipe);
            }

            if (isPointOK(last_swipe.to, line, info))
            {
                return new PointPtr(last_swipe.to);
            }
        }

        // offset can reach middle, which may pass both ends; the range checks inside drop those
        // positions, and table cells that are missing are skipped.
        for (int offset = 0; offset <= middle; offset++)
        {
            if (middle + offset <= end.x)
            {
                Point right = mode(new Point(middle + offset, begin.y));
                Cell rightCell = algorithm.table.getCell(right);
                if (rightCell != null)
                {
                    Fruit fruit = rightCell.fruit;
                    if (canPlaceFruit(right, fruit, info))
                    {
                        return new PointPtr(right);
                    }
                }
            }

            // offset 0 is skipped here so the middle cell is not tested twice.
            if (offset != 0 && middle - offset >= begin.x)
            {
                Point left = mode(new Point(middle - offset, begin.y));
                Cell leftCell = algorithm.table.getCell(left);
                if (leftCell != null)
                {
                    Fruit fruit = leftCell.fruit;
                    if (canPlaceFruit(left, fruit, info))
                    {
                        return new PointPtr(left);
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A line with equal y at both ends is treated as horizontal; anything else, a single cell
    /// included, is scanned as vertical.
    /// </summary>
    public PointPtr findEmptySpaceForSpecialFruit(Line @where, SwipeInfo last_swipe, FigureDetonation info)
    {
        if (@where.begin.y == @where.end.y)
        {
            return findEmptySpaceForSpecialFruitHV(Point.Horizontal, @where, last_swipe, info);
        }

        return findEmptySpaceForSpecialFruitHV(Point.Vertical, @where, last_swipe, info);
    }

    /// <summary>
    /// Accepts colours strictly between 0 and FruitColor.DefaultCount, so colourless fruits and any
    /// extra colours cannot form combos.
    /// </summary>
    public bool isColorSupportedForCombos(Fruit f)
    {
        int color = Fruit.getColor(f);
        if (color > 0 && color < FruitColor.DefaultCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Default outcome for a detonated fruit: the blast spreads to neighbours after the given delay
    /// and the layer under the fruit is removed.
    /// </summary>
    public FruitDetonationResult createFruitNormalResult(Fruit f, int delay)
    {
        return new FruitDetonationResult(f)
        {
            propagateToNeighboors = true,
            propagateToNeighboorsDelay = delay,
            removeBottomLayer = true
        };
    }

    /// <summary>
    /// A Super fruit is built directly with colour 0. Every other type comes from the spawner with
    /// a colour; line direction is 0 unless the type is Line.
    /// </summary>
    Fruit getRandomFruit(int fruit_type)
    {
        if (fruit_type == StandartFruitType.Super)
        {
            return new Fruit(algorithm.NextID, 0, fruit_type, 0);
        }

        int lineDirection = 0;
        if (fruit_type == StandartFruitType.Line)
        {
            // Unity's float Random.Range includes both ends; r at 0.5 or above gives horizontal,
            // so each direction has about even odds.
            float r = Random.Range(0f, 1f);
            if (r >= 0.5f)
            {
                lineDirection = StandartFruitLineDirection.Horizontal;
            }
            else
            {
                lineDirection = StandartFruitLineDirection.Vertical;
            }
        }

        return core.fruitSpawn.createStandartColorFruit(fruit_type, lineDirection);
    }

    /// <summary>
    /// Swaps a new fruit into an occupied cell. The old fruit is removed with the replacement
    /// attached to its detonate info, and the new fruit is written to the cell afterwards. An empty
    /// cell is left untouched and the fruit is dropped.
    /// </summary>
    public void addCustomFruit(Fruit fruit, int delay, FigureDetonation info, Point point, Cell cell)
    {
        if (cell.fruit != null)
        {
            Default_DetonateInfo detonateInfo = new Default_DetonateInfo();
            detonateInfo.replacementFruit = fruit;
            normalFruit.removePointAsNormalFruit(delay, info, point, cell.fruit, detonateInfo);
            cell.fruit = fruit;
        }
    }

    /// <summary>
    /// A null result from the spawner places nothing.
    /// </summary>
    public void addRandomFruit(int fruit_type, int delay, FigureDetonation info, Point point, Cell cell)
    {
        Fruit fruit = getRandomFruit(fruit_type);
        if (fruit != null)
        {
            addCustomFruit(fruit, delay, info, point, cell);
        }
    }
}
