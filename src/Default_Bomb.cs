/*
 * Bomb fruit handling. A bomb is queued at a figure's first intersection when the figure
 * detonates. It goes off in two stages tracked by the fruit's delayedDetonation value. The first
 * hit plays a radius-1 blast and keeps the bomb, marked with BombRadius1Next; the next hit removes
 * it and scores. Swiping two bombs together erases one and marks the other BombRadius2Next, so its
 * blast covers radius 2. Every blast is wrapped in the before and after callbacks, which push and
 * pop the detonation type.
 */
using System.Collections.Generic;
using UnityEngine;


public class Default_Bomb
{
    readonly Algorithm algorithm;
    private readonly ComboUtils comboUtils;
    public DetonationCallback beforeBombDetonationCallback;
    public DetonationCallback afterBombDetonationCallback;
    public DetonationCallback beforeErasingOtherInBombBomb;
    const int CreateBombScore = 0; // NOTE: не участвует в подсчетах, т.к. не существует матчей с бомбами. 

    /// <summary>
    /// Multiplied by the iteration coefficient, so a removed bomb scores 0 or 1.
    /// </summary>
    const int DetonateBombScore = 1;

    /// <summary>
    /// Negative markers stored in delayedDetonation for the second stage; positive values are
    /// countdowns that bombFruit decrements.
    /// </summary>
    const int BombRadius1Next = -1;
    const int BombRadius2Next = -2;

    public Default_Bomb(Algorithm algorithm, ComboUtils comboUtils)
    {
        this.algorithm = algorithm;
        this.comboUtils = comboUtils;
    }

    /// <summary>
    /// Uses only the first intersection of the figure. The fruit there must have a combo colour and
    /// be free of other replacements. The bomb takes that fruit's colour, is announced to the
    /// solver, and goes into replaceFruitsDuringDetonation so the cell gets it when the figure is
    /// cleared.
    /// </summary>
    public void placeBombInFigure(FigureDetonation info)
    {
        Figure f = info.figure;
        if (f.intersections.Count > 0)
        {
            Point p = f.intersections[0];
            Cell cell = algorithm.table.getCell(p);
            if (Cell.hasFruit(cell))
            {
                Fruit intersection = cell.fruit;

                if (comboUtils.isColorSupportedForCombos(intersection) &&
                    comboUtils.canPlaceFruit(p, intersection, info))
                {
                    info.figureCenter = p;

                    info.addPointScore(p, CreateBombScore * comboUtils.getIterationCoeficient(), intersection);
                    Fruit bomb = new Fruit(algorithm.NextID, intersection.color, StandartFruitType.Bomb, 0);
                    comboUtils.core.solver.onFruitCreated(bomb);
                    info.replaceFruitsDuringDetonation[p] = bomb;
                }
            }
        }
    }

    /// <summary>
    /// Fills expansion with the cell rings around p, adding 100 to the delay for each ring, and
    /// returns the animation length. Radius 1 starts 700 later and lasts 1000; radius 2 starts 300
    /// later and lasts 400. For p (5,5) and rad 1 the ring walk goes (4,4), (4,5), (4,6), (5,6),
    /// (6,6), (6,5), (6,4), (5,4): eight cells with the centre left out. Each ring holds 8*rad
    /// cells.
    /// </summary>
    int expandForBomb(Point p, Dictionary<Point, int> expansion, int delay, int radius)
    {
        int ret;

        if (radius == 1)
        {
            delay += 700; // NOTE: Начинается через больший delay, т.к. идёт отсчёт от 0.
            ret = 1000;
        }
        else
        {
            delay += 300; // NOTE: Начинается через больший delay, т.к. идёт отсчёт от 0.
            ret = 300 + (radius - 1) * 100; // растягиваю, т.к. радиус увеличивает ячейки в размерах; 
        }

        Table table = algorithm.table;
        for (int rad = 1; rad <= radius; rad++)
        {
            // Left to top;
            int x = p.x - rad;
            int y = p.y - rad;
            for (; y < p.y + rad; y++)
            {
                addPointToExpansion(new Point(x, y), expansion, table, delay);
            }

            // top to right;
            for (; x < p.x + rad; x++)
            {
                addPointToExpansion(new Point(x, y), expansion, table, delay);
            }

            // right to bottom;
            for (; y > p.y - rad; y--)
            {
                addPointToExpansion(new Point(x, y), expansion, table, delay);
            }

            // bottom to left;
            for (; x > p.x - rad; x--)
            {
                addPointToExpansion(new Point(x, y), expansion, table, delay);
            }

            delay += 100;
        }

        return ret;
    }

    /// <summary>
    /// Points off the board are skipped. Dictionary.Add throws on a repeated key, but rings of
    /// different radius never share a cell and each call builds a fresh dictionary.
    /// </summary>
    void addPointToExpansion(Point pointToAdd, Dictionary<Point, int> expansion, Table table, int delay)
    {
        Cell cell = table.getCell(pointToAdd);

        if (cell != null)
        {
            expansion.Add(pointToAdd, delay);
        }
    }

    /// <summary>
    /// Pushes the detonation type through the before callback and attaches one animation event at
    /// the bomb. It sends the surrounding cells into detonation, then pops the type through the
    /// after callback.
    /// </summary>
    void detonateBombAnimation(int delay, FigureDetonation info, Point point, int bombRadius, int textureId, int state)
    {
        if (beforeBombDetonationCallback != null)
        {
            beforeBombDetonationCallback(point, info, delay);
        }

        Default_DetonateInfo test = new Default_DetonateInfo();
        test.bombRadius = bombRadius; 

        Dictionary<Point, int> expansion = new Dictionary<Point, int>();
        int time = expandForBomb(point, expansion, delay, bombRadius);
        StateChange boomEvent = StateChange.create(state, point, time, delay, textureId, test, true);

        info.addAnimationAction(point, boomEvent);

        comboUtils.core.calculateDetonation.expandDetonation(expansion, info);

        if (afterBombDetonationCallback != null)
        {
            afterBombDetonationCallback(point, info, delay);
        }
    }
    
    /// <summary>
    /// Adjacent detonations never trigger a bomb, and non-bomb fruits return null. A countdown
    /// above 1 only decrements: a bomb at 3 skips two hits and detonates on the third, when the
    /// value is 1.
    /// </summary>
    public FruitDetonationResult bombFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
    {
        if (is_neighboor)
        {
            return null;
        }

        Fruit f = cell.fruit;
        
        if (f.type == StandartFruitType.Bomb)
        {
            // NOTE: Patch for bombs with delayed detonation.                    
            if (f.delayedDetonation > 1)
            {
                f.delayedDetonation--;
                return null;
            }

            int coef = comboUtils.getIterationCoeficient();
            int bombRadius = 1;
            int state = DefaultFruitStates.DetonateBomb1;
            // The second-stage branches clear the cell, wait for falling fruits and score the
            // bomb; only BombRadius2Next widens the blast to 2.
            if (f.delayedDetonation == BombRadius1Next)
            {
                state = DefaultFruitStates.DetonateBomb2;
                cell.fruit = null;
                info.waitUntilMovedownDoneBeforeDetonation = true;
                info.addPointScore(point, coef * DetonateBombScore, f);
            }
            else if (f.delayedDetonation == BombRadius2Next)
            {
                state = DefaultFruitStates.DetonateBomb2;
                cell.fruit = null;
                info.waitUntilMovedownDoneBeforeDetonation = true;
                bombRadius = 2;
                info.addPointScore(point, coef * DetonateBombScore, f);
            }
            else
            {
                // First stage: the bomb stays on the board, marked so that its next hit completes
                // it.
                state = DefaultFruitStates.DetonateBomb1;

                f.delayedDetonation = BombRadius1Next;
            }

            detonateBombAnimation(delay, info, point, bombRadius, f.ID, state);
            comboUtils.core.aims.onAimIsCollected(delay, info, point, comboUtils.Task_AimFruits, f.color);

            return comboUtils.createFruitNormalResult(f, delay);
        }

        return null;
    }

    /// <summary>
    /// Runs a bomb+bomb combo as a detonation of its own centred on the target bomb. The swiped
    /// bomb is erased, the remaining bomb is marked BombRadius2Next, and a radius-2 blast is played
    /// with the first-stage state. The result is sent to animation.
    /// </summary>
    void detonateBombBomb(int delay, Point center, Point other)
    {
        FigureDetonation info = FigureDetonation.createFromPoint(center);

        if (beforeErasingOtherInBombBomb != null)
        {
            beforeErasingOtherInBombBomb(other, info, delay);
        }

        comboUtils.simpleEraseCell(delay, info, other);
        info.addFigureScore(comboUtils.getIterationCoeficient());
        Cell cell = algorithm.table.getCell(center);
        cell.fruit.delayedDetonation = BombRadius2Next;
        detonateBombAnimation(delay, info, center, 2, cell.fruit.ID,
            DefaultFruitStates.DetonateBomb1); // на верхней подрывается бомба 1-го радиуса;
        comboUtils.core.calculateDetonation.sendToAnimation(info, 0);
    }

    /// <summary>
    /// Matches only when both the swiped and the touched fruit are bombs; with detonate false it
    /// just reports the match. The swipe target stays as the centre and the swiped bomb is erased.
    /// </summary>
    public bool comboProcessor(SwipeInfo info, bool detonate)
    {
        int fruitSwiped = info.swipeCell.fruit.type;        
        int fruitTouched = info.toCell.fruit.type;

        if (fruitSwiped == StandartFruitType.Bomb && fruitTouched == StandartFruitType.Bomb)
        {
            if (detonate)
            {
                detonateBombBomb(0, info.to, info.swipe);
            }

            return true;
        }

        return false;
    }
}
