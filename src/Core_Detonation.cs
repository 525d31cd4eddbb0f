/*
 * Runs the cascade that follows a move. Each round detonates swipe combos, matched figures,
 * conditional fruits and delayed detonations, then lets the table fall, and repeats until falling
 * moves nothing and no delayed detonations remain. startDetonation is the entry point: it fires
 * the start, step and finish callbacks registered on the algorithm, reverses a swipe that produced
 * nothing, and then refreshes possible moves, the animation and the move count. currentIteration
 * is shared state: prepareForDetonation resets it to 1, and detonateEverything advances it once
 * per productive round, so step callbacks receive the round number.
 */
using System.Collections.Generic;
using UnityEngine;

public class Core_Detonation
{
    /// <summary>
    /// Start delays for figure detonation: a figure from the player's own swipe starts at once,
    /// while figures created by the cascade, and conditional fruits, wait 50.
    /// </summary>
    const int DetonationStartDelay_Swipe = 0;
    const int DetonationStartDelay_Other = 50;

    /// <summary>
    /// Invoked by addBonusScore after the animation calculation starts and before the animation
    /// starts.
    /// </summary>
    public CallbackVoid hookAddBonusScore;

    private Algorithm algorithm;
    private ShuffleMatch3Core core;

    public int currentIteration;

    public Core_Detonation()
    {
    }

    public void init(ShuffleMatch3Core newCore)
    {
        algorithm = newCore.algorithm;
        core = newCore;
    }

    public void prepareForDetonation(int iteration)
    {
        // Resets the round counter to 1 whatever iteration is passed; detonateEverything logs an
        // error when a start at iteration 1 finds the counter not reset.
        if (!core.gameRunner.calculationActive)
            core.gameRunner.startAnimationCalculation();
        currentIteration = 1;
    }

    public void addBonusScore()
    {
        core.gameRunner.startAnimationCalculation();
        
        hookAddBonusScore();
        algorithm.startAnimation();
    }
    
    bool isConditionalCell(Cell cell)
    {
        return Cell.hasFruit(cell) && cell.fruit.isConditionalFruit;
    }

    List<Point> getDelayedDetonationPoints()
    {
        List<Point> returnValue = new List<Point>();
        algorithm.table.forEach((Cell cell, Point point) =>
        {
            if (Cell.isDelayedDetonation(cell))
            {
                returnValue.Add(point);
            }
        });
        return returnValue;
    }
    
    bool detonateDelayedPoints(List<Point> list)
    {
        if (list == null || list.Count == 0)
            return false;

        core.calculateDetonation.detonateDelayedPoints(list, 0);
        return true;
    }

    bool detonateConditionalFruits()
    {
        // The table is scanned only when conditional fruit calculators are registered. Every
        // conditional cell is offered for detonation, because res is computed before it is ORed
        // in, so an earlier success never skips a later cell.
        bool detonated = false;
        if(algorithm.calculatorConditionalFruit.Count != 0)
        algorithm.table.forEach((Cell cell, Point point) =>
        {
            if (isConditionalCell(cell))
            {
                bool res = core.calculateDetonation.detonateConditionalPoint(0, point, cell, false, DetonationStartDelay_Other);
                detonated = detonated || res;
            }
        });

        return detonated;
    }

    bool detonateAndFallDown(bool from_swipe)
    {
        // One detonation round. The inner loop repeats while fallDown moved fruits, so matches
        // formed by falling fruits detonate in the same round. The outer loop repeats while
        // delayed-detonation cells remain, and the next inner pass detonates those first. The step
        // callback fires once, on the first pass that detonates anything. Returns whether any pass
        // detonated.
        List<Point> list = null;
        bool detonated_anything = false;
        bool is_conditionals = false;
        bool something_detonated = false;
        bool any_point_detonated;
        int fallDownResult = 0;
        do
        {
            do
            {
                any_point_detonated = false;
                // list is null on the first pass, so delayed points are handled only from the
                // second pass on; after they detonate, the table falls at once so that figures are
                // searched on a settled board.
                bool delayed_detonated = detonateDelayedPoints(list);
                if (delayed_detonated)
                    core.fallDown.fallDown();

                bool result = detonate(from_swipe);
                // Only the first pass uses the swipe start delay; later cascade passes use the
                // longer delay.
                from_swipe = false;
                any_point_detonated |= result || delayed_detonated;

                is_conditionals = detonateConditionalFruits();
                any_point_detonated |= is_conditionals;

                if (!something_detonated && any_point_detonated)
                {
                    something_detonated = true;
                    notifyDetonationStep(currentIteration);
                }

                fallDownResult = core.fallDown.fallDown();
                list = getDelayedDetonationPoints();
                detonated_anything = detonated_anything || any_point_detonated;
            } while (fallDownResult > 0);
        } while (list != null && list.Count != 0);

        return detonated_anything;
    }

    public void detonateAndFallDownMatching()
    {
        while (detonateAndFallDown(false))
        {
        }
    }

    bool detonateEverything(int start_iteration)
    {
        // Runs rounds until one detonates nothing. Example: starting at 1 with two productive
        // rounds, the first round uses the swipe delay, currentIteration ends at 3, and true is
        // returned.
        bool something_detonated = false;
        if (start_iteration == 1 && currentIteration != 1)
        {
            Debug.LogError("prepareDetonation not called");
            currentIteration = 1;
        }

        while (detonateAndFallDown(currentIteration == 1))
        {
            something_detonated = true;
            currentIteration++;
        }

        return something_detonated;
    }

    void notifyDetonationStart(bool user_initiated)
    {
        foreach (DetonationStartCallback callback in algorithm.callbacksDetonationStart)
        {
            callback(user_initiated);
        }
    }

    bool notifyDetonationStep(int iteration)
    {
        bool result = false;
        foreach (DetonationStepCallback callback in algorithm.callbacksDetonationStep)
        {
            bool res = callback(iteration);
            result = result || res;
        }

        return result;
    }

    bool notifyDetonationFinished(bool has_something_detonated)
    {
        bool result = false;
        foreach (DetonationFinishedCallback callback in algorithm.callbacksDetonationFinish)
        {
            bool res = callback(has_something_detonated);
            result = result || res;
        }

        return result;
    }

    public bool startDetonation(
        bool allowNotMatchingMoves = false,
        bool noMoveSubtracting = false,
        bool noAnimationAutoStart = false,
        PointPtr swipeFrom = null,
        PointPtr swipeTo = null,
        bool userInitiated = false,
        bool forceSubtractMove = false,
        int startFromIteration = 0)
    {
        // startFromIteration 0 means start at round 1 and leaves currentIteration as
        // prepareForDetonation set it; any other value overrides the counter. The method returns
        // true on every path.
        if (startFromIteration == 0)
        {
            startFromIteration = 1;
        }
        else
        {
            currentIteration = startFromIteration;
        }

        notifyDetonationStart(userInitiated);
        
        bool detonated_anything = detonateEverything(startFromIteration);
        // When nothing detonated, a swipe with both points given is reversed unless non-matching
        // moves are allowed.
        if (!detonated_anything && swipeFrom != null && swipeTo != null && !allowNotMatchingMoves)
        {
            core.swipe.swipeBack(swipeFrom, swipeTo);
        }

        // A finish callback returning true requests further rounds on the board as that callback
        // left it.
        if (notifyDetonationFinished(detonated_anything))
        {
            while (detonateAndFallDown(false))
            {
            }
        }

        core.findMoves.findPossibleMoves();

        if (userInitiated)
            core.gameRunner.onUserAction();

        if (!noAnimationAutoStart)
            algorithm.startAnimation();

        // A move is spent when something detonated or when the move is forced, unless move
        // subtraction is disabled.
        if (detonated_anything || forceSubtractMove)
        {
            if (!noMoveSubtracting)
                core.gameRunner.useMove();
        }

        return true;
    }

    public bool isMatchingCombo(Point a, Point b)
    {
        // Checks a combo without detonating it: both cells must be swipeable, then processors are
        // asked in order with false, and the first one that accepts makes the answer true.
        var ca = core.algorithm.table.getCell(a);
        var cb = core.algorithm.table.getCell(b);
        
        if (!Cell.canSwipeCell(ca))
            return false;
        if (!Cell.canSwipeCell(cb))
            return false;
        
        SwipeInfo si = new SwipeInfo();
        si.swipe = a;
        si.to = b;
        si.swipeCell = ca;
        si.toCell = cb;

        foreach (SwipeComboProcessor swipeProcessor in algorithm.swipeComboProcessors)
        {
            if (swipeProcessor(si, false)) // is_detonation = whether to remove or not
            {
                return true;
            }
        }

        return false;
    }
    
    bool detonateSwipeCombo()
    {
        // Uses the last recorded swipe; only the first processor that accepts it performs the
        // detonation.
        bool cell_detonated = false;
        SwipeInfo swipeInfo = core.swipe.getLastSwipeInfo();
        if (swipeInfo != null)
        {
            foreach (SwipeComboProcessor swipeProcessor in algorithm.swipeComboProcessors)
            {
                if (swipeProcessor(swipeInfo, true)) // is_detonation = whether to remove or not
                {
                    cell_detonated = true;
                    break;
                }
            }
        }

        return cell_detonated;
    }

    bool findAndDetonateFigures(bool from_swipe)
    {
        List<Figure> figures = core.findFigures.findFigures();
        int delay = 0;
        if (from_swipe)
        {
            delay = DetonationStartDelay_Swipe;
        }
        else
        {
            delay = DetonationStartDelay_Other;
        }

        core.calculateDetonation.detonateMultipleFiguresAndAnimate(figures, 0, delay);
        return figures.Count > 0;
    }

    bool detonate(bool from_swipe)
    {
        // The swipe combo and the figure search both run every time. The swipe info is cleared
        // afterwards so the same combo cannot fire again in later passes.
        bool detonated_anything = detonateSwipeCombo();
        bool detonated_figures = findAndDetonateFigures(from_swipe);

        detonated_anything = detonated_anything || detonated_figures;
        core.swipe.clearLastSwipeInfo();
        return detonated_anything;
    }
}
