/*
 * Line fruits are created, detonated and combined here. placeLineInFigure turns a figure made of
 * one four-fruit line into a line fruit that is queued as a replacement on the figure. lineFruit
 * later detonates that fruit, and createLineEffect plays the line animation, walks outward along
 * one or both axes with propagateLine to build a point-to-delay map, and passes the map to
 * expandDetonation. comboProcessor handles a line swapped with another line or with a bomb,
 * building a new FigureDetonation centered on the target cell. The four callback fields let other
 * code act around line detonations and before the second fruit of a combo is erased.
 */
using System.Collections.Generic;

public class Default_Lines
{
    private readonly Algorithm algorithm;
    private readonly ComboUtils comboUtils;

    public DetonationCallback beforeLineDetonationCallback;
    public DetonationCallback afterLineDetonationCallback;

    public DetonationCallback beforeErasingOtherInLineLine;
    public DetonationCallback beforeErasingOtherInLineBomb;

    const int CreateLineScore = 0;
    const int DetonateLineScore = 1;
    const int DetonationTime = 180;
    /// <summary>
    /// Per-cell step of line-bomb rays: each cell one step further out is reached 60 later.
    /// </summary>
    const int LineBombLinePropagationTime = 60;

    public Default_Lines(Algorithm algorithm, ComboUtils comboUtils)
    {
        this.algorithm = algorithm;
        this.comboUtils = comboUtils;
    }

    public void placeLineInFigure(FigureDetonation info)
    {
        Figure figure = info.figure;
        // Only a figure of exactly one line of exactly four fruits gets a line fruit; any other
        // shape, or an unsupported color, gets nothing here.
        if (figure.lines.Count == 1)
        {
            Line line = figure.lines[0];
            if (line.size() == 4)
            {
                if (!comboUtils.isColorSupportedForCombos(info.figureCenterFruit))
                {
                    return;
                }

                SwipeInfo swipe_info = comboUtils.core.swipe.getLastSwipeInfo();

                // A null result means no cell was found, and nothing is created.
                PointPtr p = comboUtils.findEmptySpaceForSpecialFruit(line, swipe_info, info);
                if (p != null)
                {
                    Fruit old = algorithm.table.getCell(p).fruit;
                    int dir = StandartFruitLineDirection.Vertical;
                    // The new fruit takes the color of the fruit it replaces; its direction is
                    // Horizontal when the matched line's ends share x, and Vertical otherwise.
                    if (line.begin.x == line.end.x) dir = StandartFruitLineDirection.Horizontal;
                    info.figureCenter = p;
                    info.addPointScore(p, CreateLineScore * comboUtils.getIterationCoeficient(), old);
                    Fruit lineFruit = new Fruit(algorithm.NextID, old.color, StandartFruitType.Line, dir);
                    comboUtils.core.solver.onFruitCreated(lineFruit);
                    // The fruit is not placed yet: it is queued to replace the fruit at p during
                    // detonation, and the figure center moves to p.
                    info.replaceFruitsDuringDetonation[p] = lineFruit;
                }
            }
        }
    }

    /// <summary>
    /// mode is applied both to the board size and to each step offset (di, 0), so the same loop
    /// walks whichever axis mode selects. Both directions from point are stepped together, up to
    /// max.x - 1 cells away, and cells where getCell gives null are skipped. Each reached cell gets
    /// delay + di * linePropagationTime: with delay 0 and a step of 60, the cells three away are
    /// hit at 180. A point written again keeps the last value.
    /// </summary>
    private void propagateLine(Point.Modifier mode, int delay, Point point, FigureDetonation info, Dictionary<Point, int> expansion, int linePropagationTime)
    {
        Table table = algorithm.table;
        Point max = mode(new Point(table.width, table.height));
        Point pos = point;
        for (int i = max.x, di = 1; di < i; ++di)
        {
            Point delta = mode(new Point(di, 0));
            Point p1 = new Point(pos.x - delta.x, pos.y - delta.y);
            Point p2 = new Point(pos.x + delta.x, pos.y + delta.y);
            Cell c1 = table.getCell(p1);
            Cell c2 = table.getCell(p2);
            if (c1 != null)
            {
                expansion[p1] = delay + di * linePropagationTime;
            }
            if (c2 != null)
            {
                expansion[p2] = delay + di * linePropagationTime;
            }
        }
    }

    private void createLineEffect(int delay, FigureDetonation info, Point point, int textureId, LineDetonationInfo lineInfo)
    {
        // The before callback runs ahead of anything this effect adds to the figure, and the after
        // callback runs once the expansion map has been handed over.
        beforeLineDetonationCallback?.Invoke(point, info, delay);

        // textureId is the detonating fruit's ID for a real line fruit and 0 for combo and booster
        // splashes.
        StateChange detonateLine = StateChange.create(DefaultFruitStates.DetonateLine, point,
                                                               DetonationTime, delay, textureId, lineInfo);
        info.addAnimationAction(point, detonateLine);
        // Both axes share one map, so a Both line yields a cross in a single expandDetonation
        // call.
        Dictionary<Point, int> expansion = new Dictionary<Point, int>();

        if (lineInfo.lineDirection == StandartFruitLineDirection.Horizontal
            || lineInfo.lineDirection == StandartFruitLineDirection.Both)
        {
            propagateLine(Point.Horizontal, delay, point, info, expansion, lineInfo.linePropagationTime);
        }

        if (lineInfo.lineDirection == StandartFruitLineDirection.Vertical
            || lineInfo.lineDirection == StandartFruitLineDirection.Both)
        {
            propagateLine(Point.Vertical, delay, point, info, expansion, lineInfo.linePropagationTime);
        }

        comboUtils.core.calculateDetonation.expandDetonation(expansion, info);

        afterLineDetonationCallback?.Invoke(point, info, delay);
    }

    public FruitDetonationResult lineFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
    {
        if (is_neighboor) return null;
        Fruit f = cell.fruit;
        if (f.type == StandartFruitType.Line)
        {
            // A fruit with a pending countdown survives this pass and counts down. A count of 3
            // survives two calls and detonates on the third; a count of 0 or 1 detonates at once.
            if (f.delayedDetonation > 1)
            {
                f.delayedDetonation--;
                return null;
            }

            cell.fruit = null;
            int iterationCoeficientScore = comboUtils.getIterationCoeficient();
            info.addPointScore(point, iterationCoeficientScore, f);
            createLineEffect(delay, info, point, f.ID, new LineDetonationInfo { lineDirection = f.lineDirection });
            comboUtils.core.aims.onAimIsCollected(delay, info, point, comboUtils.Task_AimFruits, f.color);
            return comboUtils.createFruitNormalResult(f, delay);
        }
        return null;
    }

    /// <summary>
    /// Both line fruits are erased within a figure built on the target cell, and one cross-shaped
    /// splash is centered there. The callback sees the other point after the center is erased and
    /// before the other point is.
    /// </summary>
    private void detonateLineLine(int delay, Point center, Point other)
    {
        FigureDetonation info = FigureDetonation.createFromPoint(center);
        comboUtils.simpleEraseCell(delay, info, center);

        beforeErasingOtherInLineLine?.Invoke(other, info, delay);

        comboUtils.simpleEraseCell(delay, info, other);
        info.addFigureScore(comboUtils.getIterationCoeficient());

        LineDetonationInfo lineInfo = new LineDetonationInfo
        {
            lineDirection = StandartFruitLineDirection.Both,
        };

        addLineSplashIfCan(delay, info, center, lineInfo);
        comboUtils.core.calculateDetonation.sendToAnimation(info);
    }

    /// <summary>
    /// Cells where getCell gives null get no splash, so a combo ray centered on a missing cell is
    /// simply dropped.
    /// </summary>
    private void addLineSplashIfCan(int delay, FigureDetonation info, Point center, LineDetonationInfo lineInfo)
    {
        if (algorithm.table.getCell(center) != null)
        {
            createLineEffect(delay, info, center, 0, lineInfo);
        }
    }

    /// <summary>
    /// Six rays form a three-wide cross, all stepping 60 per cell and blinking. The center vertical
    /// ray starts at delay, the vertical rays through x - 1 and x + 1 at delay + 150, the center
    /// horizontal ray at delay + 700, and the horizontal rays through y - 1 and y + 1 at delay +
    /// 745. Only the first ray carries the center effect.
    /// </summary>
    private void detonateLineBomb(int delay, Point center, Point other)
    {
        FigureDetonation info = FigureDetonation.createFromPoint(center);
        comboUtils.simpleEraseCell(delay, info, center);

        beforeErasingOtherInLineBomb?.Invoke(other, info, delay);

        comboUtils.simpleEraseCell(delay, info, other);
        info.addFigureScore(comboUtils.getIterationCoeficient());
        var x = center.x;
        var y = center.y;

        LineDetonationInfo lineVertInfo = new LineDetonationInfo
        {
            lineDirection = StandartFruitLineDirection.Vertical,
            shouldPlayLineBombBlink = true,
            linePropagationTime = LineBombLinePropagationTime,
        };

        LineDetonationInfo lineCenterVertInfo = new LineDetonationInfo
        {
            lineDirection = StandartFruitLineDirection.Vertical,
            shouldPlayLineBombBlink = true,
            shouldPlayLineBombCenter = true,
            linePropagationTime = LineBombLinePropagationTime,
        };

        addLineSplashIfCan(delay, info, center, lineCenterVertInfo);
        addLineSplashIfCan(delay + 150, info, new Point(x - 1, y), lineVertInfo);
        addLineSplashIfCan(delay + 150, info, new Point(x + 1, y), lineVertInfo);

        LineDetonationInfo lineHorizInfo = new LineDetonationInfo
        {
            lineDirection = StandartFruitLineDirection.Horizontal,
            shouldPlayLineBombBlink = true,
            linePropagationTime = LineBombLinePropagationTime,
        };

        addLineSplashIfCan(delay + 150 + 550, info, center, lineHorizInfo);
        addLineSplashIfCan(delay + 150 + 595, info, new Point(x, y - 1), lineHorizInfo);
        addLineSplashIfCan(delay + 150 + 595, info, new Point(x, y + 1), lineHorizInfo);

        comboUtils.core.calculateDetonation.sendToAnimation(info);
    }

    /// <summary>
    /// Unlike applyBombBooster, the point is processed with no delay, and the cross splash starts
    /// at 0 alongside the 1000-long booster animation.
    /// </summary>
    public void applyLineBooster(Point p)
    {
        FigureDetonation info = FigureDetonation.createFromPoint(p);
        StateChange anim = StateChange.create(DefaultFruitStates.LineBoosterAnimation, p, 1000, 0, 0);
        info.addAnimationAction(p, anim);
        comboUtils.core.calculateDetonation.processFigurePoint(info, p, 0, 0);

        LineDetonationInfo lineInfo = new LineDetonationInfo
        {
            lineDirection = StandartFruitLineDirection.Both
        };

        addLineSplashIfCan(0, info, p, lineInfo);
        comboUtils.core.calculateDetonation.sendToAnimation(info);
    }

    /// <summary>
    /// Returns true when a line is swapped with a line or a bomb; with detonate false it only
    /// reports the match and changes nothing. f is the fruit opposite a known line, so a line
    /// swiped onto a bomb and a bomb swiped onto a line both reach the bomb branch. In every case
    /// the combo centers on info.to, and any other pairing returns false.
    /// </summary>
    public bool comboProcessor(SwipeInfo info, bool detonate)
    {
        int swipe = info.swipeCell.fruit.type;
        int to = info.toCell.fruit.type;
        if (swipe == StandartFruitType.Line || to == StandartFruitType.Line)
        {
            Fruit f = null;
            if (swipe == StandartFruitType.Line)
            {
                f = info.toCell.fruit;
            }
            else
            {
                f = info.swipeCell.fruit;
            }

            if (f.type == StandartFruitType.Line)
            {
                if (detonate) detonateLineLine(0, info.to, info.swipe);
                return true;
            }
            else if (f.type == StandartFruitType.Bomb)
            {
                if (detonate) detonateLineBomb(0, info.to, info.swipe);
                return true;
            }
        }
        return false;
    }
}
