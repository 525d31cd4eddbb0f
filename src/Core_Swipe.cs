/*
 * Swaps the fruits of two table cells and schedules the animation for the swap. swipe clears the
 * pending click point and does nothing once the game has ended. Otherwise it prepares detonation,
 * performs the swap and returns whatever startDetonation decides for the two points. A swap
 * happens only when Cell.canSwipeCell accepts both cells, and only a forward swipe records
 * SwipeInfo. swipeBack plans the reverse animation and swaps the fruits again without recording
 * anything.
 */
using System.Collections.Generic;


public class Core_Swipe {
    private Algorithm	algorithm;
    private ShuffleMatch3Core	core;
    private SwipeInfo	lastSwipeInfo;

    public Core_Swipe() {
	}

    public void init(ShuffleMatch3Core newCore) {
		algorithm	= newCore.algorithm;
		core		= newCore;
	}

    /// <summary>
    /// Both cells must hold a fruit; the fruit references are exchanged, while the cells stay where
    /// they are.
    /// </summary>
    void _swipeFruits(Cell cell1, Cell cell2) {
        Assert.assert(cell1.fruit != null && cell2.fruit != null);

        Fruit cell_1_fruit = cell2.fruit;
        cell2.fruit	= cell1.fruit;
        cell1.fruit	= cell_1_fruit;
    }

    public void onAnimationCalculationEnded() {
    }

    

    void swipeAction(Point t1, Point t2, bool triggeredByUser) {
        // Cleared first so that a refused swipe leaves getLastSwipeInfo returning null.
        clearLastSwipeInfo();

        Cell c1	= algorithm.table.getCell(t1);
        Cell c2	= algorithm.table.getCell(t2);
        
        if (Cell.canSwipeCell(c1) && Cell.canSwipeCell(c2)) {
            // Planning comes before the swap because planSwipe reads each cell's fruit ID;
            // swapping first would attach each animation to the other fruit.
            planSwipe(CoreStates.SwipeForward, t1, t2, c1, c2);
            _swipeFruits(c1, c2);

            lastSwipeInfo			= new SwipeInfo();
            lastSwipeInfo.swipe		= t1;
            lastSwipeInfo.swipeCell	= c1;
            lastSwipeInfo.to		= t2;
            lastSwipeInfo.toCell	= c2;
        }
    }


    public SwipeInfo getLastSwipeInfo() {
        return this.lastSwipeInfo;
    }

    public void clearLastSwipeInfo() {
        this.lastSwipeInfo = null;
    }

    /// <summary>
    /// Builds one 200-long state change per cell, each pointing at the other cell, with isSwipeFrom
    /// set only for the t1 fruit. Both are then queued as the last timeframe after the planner's
    /// minimum start delay.
    /// </summary>
    void planSwipe(int state, Point t1, Point t2, Cell cell1, Cell cell2) {
        List<StateChange>	times = new List<StateChange>();
        times.Add(StateChange.create(state, t1, 200, 0, cell1.fruit.ID, new SwipeTaskArgument() { isSwipeFrom = true, swipeToPointPtr = new PointPtr(t2) }, true));
        times.Add(StateChange.create(state, t2, 200, 0, cell2.fruit.ID, new SwipeTaskArgument() { isSwipeFrom = false, swipeToPointPtr = new PointPtr(t1) }, true));
	
	int	startDelay = algorithm.taskPlanner.getMinStartDelay(times, 0);
	algorithm.taskPlanner.addTasksWithDelayAsLastTimeframe(startDelay, times);
    }

    public void swipeBack(Point t1, Point t2) {
        Cell c1 = algorithm.table.getCell(t1);
        Cell c2 = algorithm.table.getCell(t2);
        
        if (Cell.canSwipeCell(c1) && Cell.canSwipeCell(c2)) {
            planSwipe(CoreStates.SwipeBackward, t1, t2, c1, c2);
            _swipeFruits(c1, c2);
        }
    }

    public bool swipe(Point table_first, Point table_second) {
        bool isEnd = core.gameRunner.isGameEnd();

        core.input.setClickPoint(null);
        if (!isEnd) {
            bool boosterAllowNotMatching        = core.boosters.doesActiveBoosterAllowNotMatchingMoves;
            bool boosterHasNoMoveSubtracting    = core.boosters.doesActiveBoosterHasNoMoveSubtracting;

            core.detonation.prepareForDetonation(1);
            swipeAction(table_first, table_second, true);
            return core.detonation.startDetonation(boosterAllowNotMatching, boosterHasNoMoveSubtracting, false, new PointPtr(table_first), new PointPtr(table_second), true, false, 0);
        }
        else {
            return false;
        }
    }
}
