/*
 * Lists swaps on a Table that would make a line of three or more of one colour, plus neighbour
 * swaps that core.detonation reports as combos. findMoves runs one pass per Point.Modifier. A
 * single Process, refilled for each fruit cell, applies offsets such as x+1 or x+2 in the
 * modifier's space and passes every point through the modifier before it reads the table, so one
 * set of tests serves both passes. Every pass appends to the shared result list.
 */
using System.Collections.Generic;


/// <summary>
/// One candidate swap: the piece at swipe moves to to, and detonate lists the cells it would clear.
/// FindMoves fills only swipe, to, combo and detonate.
/// </summary>
public class GameMove {
    public Point            swipe;
    public Point            to;
    public List<Point>      detonate;
    public List<Point>      highlight;
    public bool             combo;
    public bool             showArrow;
    public int              score;
    public float            scoreFloat;

    public GameMove() {
    }

    /// <summary>
    /// Only detonate is replaced by an empty list when null; highlight may stay null.
    /// </summary>
    public GameMove(Point swipe, Point to, List<Point> detonate = null, bool combo = false, bool showArrow = false, List<Point> highlight = null) {
        this.swipe      = swipe;
        this.to         = to;

        this.detonate   = detonate;
        if (this.detonate == null) {
            this.detonate   = new List<Point>();
        }

        this.highlight  = highlight;
        this.combo      = combo;
        this.showArrow  = showArrow;
    }
}

public class FindMoves {

    private Table	                table;

    readonly List<GameMove>	        result          = new List<GameMove>();
    readonly ShuffleMatch3Core	    core;

    public FindMoves(ShuffleMatch3Core core) {
        this.core   = core;
    }

    /// <summary>
    /// The returned list is the result field itself, so the next call clears and refills a list
    /// that a caller may still hold.
    /// </summary>
    public List<GameMove> getAllPosibleMoves(Table newTable) {
        table   = newTable;

        result.Clear();
        findMoves(Point.Horizontal);
        findMoves(Point.Vertical);

        return result;
    }

    private void findMoves(Point.Modifier mode) {
        Process process     = new Process(core);
        process.mode        = mode;
        process.table       = table;
        process.result      = result;

        Point size  = mode(new Point(table.width, table.height));
        int     sx  = size.x;
        int     sy  = size.y;

        for (int x = 0; x < sx; x++) {
            for (int y = 0; y < sy; y++) {
                Cell cell   = table.getCell(mode(new Point(x, y)));

                if (cell != null && cell.fruit != null) {
                    int color   = cell.fruit.color;

                    process.x       = x;
                    process.y       = y;
                    process.cell    = cell;
                    process.color   = color;

                    process.process();
                }
            }
        }
    }

	/// <summary>
	/// These offsets run along y, up to four steps each way; the vertical set runs along x.
	/// getLineInfo stops at the first miss, so at most four cells per side count.
	/// </summary>
	private static readonly Point[][]  Neighboors_horizontal = new Point[][]{
		new Point[]{ new Point(0, 1), new Point(0, 2), new Point(0, 3), new Point(0, 4) },
		new Point[]{ new Point(0, -1), new Point(0, -2), new Point(0, -3), new Point(0, -4) }
	};

	private static readonly Point[][]  Neighboors_vertical= new Point[][]{
		new Point[]{ new Point(1, 0), new Point(2, 0), new Point(3, 0), new Point(4, 0) },
		new Point[]{ new Point(-1, 0), new Point(-2, 0), new Point(-3, 0), new Point(-4, 0) }
	};


    private class Process {
        public int				color;
        public int				x;
        public int				y;
        public Cell				cell;
        public Point.Modifier	mode;
        public Table			table;
        public List<GameMove>	result;
        public readonly ShuffleMatch3Core	core;

        public Process(ShuffleMatch3Core core) {
            this.core   = core;
        }

        private static bool hasCellColor(Cell cell, int color) {
            return cell != null && Cell.getCellColor(cell) == color;
        }

        private bool isSame(int checkX, int checkY) {
            return hasCellColor(table.getCell(mode(new Point(checkX, checkY))), color);
        }

        private bool isSwipeableCell(Point p){
            Cell cell = table.getCell(p);
            return Cell.canSwipeCell(cell);
        }

        /// <summary>
        /// checkX, checkY is the piece to move and sw_x, sw_y is the cell it lands on; both cells
        /// must pass Cell.canSwipeCell.
        /// </summary>
        private void pushIfSame(int checkX, int checkY, int sw_x, int sw_y) {
            Point first     = mode(new Point(checkX, checkY));
            Point second    = mode(new Point(sw_x, sw_y));

            if (isSame(checkX, checkY) && isSwipeableCell(first) && isSwipeableCell(second)) {
                List<Point> detonate    = null;
                // The arguments are swapped here: getDirectionInfo's checkX, checkY receive the
                // landing cell. Lines are therefore measured from where the piece arrives, and its
                // old place acts as the stop cell.
                detonate                = getDirectionInfo(sw_x, sw_y, checkX, checkY, Neighboors_horizontal);
                detonate.AddRange(getDirectionInfo(sw_x, sw_y, checkX, checkY, Neighboors_vertical));
                
                GameMove    data        = new GameMove();
                data.swipe              = first;
                data.to                 = second;
                data.combo              = false;
                data.detonate           = detonate;

                result.Add(data);
            }
        }

        private List<Point> getDirectionInfo(int checkX, int checkY, int sw_x, int sw_y, Point[][] direction) {
            List<Point>     list        = new List<Point>();

            List<Point>     first_line  = getLineInfo(checkX, checkY, sw_x, sw_y, direction[0]);
            List<Point>     second_line = getLineInfo(checkX, checkY, sw_x, sw_y, direction[1]);

            // Two matching cells beside the landing cell, plus the moved piece, make three; fewer
            // leave this axis empty. For example, one cell on each side gives 1 + 1 = 2, so both
            // are kept.
            if (first_line.Count + second_line.Count >= 2) {
                list    = first_line;
                list.AddRange(second_line);
            }

            return list;
        }

        private List<Point> getLineInfo(int checkX, int checkY, int sw_x, int sw_y, Point[] line) {
            List<Point>     list    = new List<Point>();

            foreach (Point p in line) {
                int     p_x     = checkX + p.x;
                int     p_y     = checkY + p.y;

                // The moved piece's old place counts as a miss, because after the swap it holds
                // the other piece.
                bool    is_same = (sw_x == p_x && sw_y == p_y);

                if (!is_same && isSame(checkX + p.x, checkY + p.y)) {
                    list.Add(mode(new Point(p_x, p_y)));
                }
                else {
                    break;
                }
            }

            return list;
        }

        /// <summary>
        /// A combo move puts only the landing cell in detonate; the pair test itself is left to
        /// core.detonation.
        /// </summary>
        private void pushIfCombo(int checkX, int checkY, int sw_x, int sw_y) {
            Point first     = mode(new Point(checkX, checkY));
            Point second    = mode(new Point(sw_x, sw_y));

            if (isCombo(first, second) && isSwipeableCell(first) && isSwipeableCell(second)) {
                GameMove data       = new GameMove();
                data.swipe          = first;
                data.to             = second;
                data.combo          = true;
                data.detonate       = new List<Point>() { second };

                result.Add(data);
            }
        }

        private bool isCombo(Point a, Point b) {
            return core.detonation.isMatchingCombo(a, b);
        }

        public void process() {
            // Colour tests need a positive colour, while the combo tests below run for any cell
            // that holds a fruit.
            if (Cell.getCellColor(cell) > 0) {
                // For a pair at x and x+1, a piece completes it from a side row (y±1) or from two
                // steps along the row. For example, a pair at 3,4 in row 5 and a same-coloured
                // piece at (2,6) give the swap (2,6) to (2,5).
                if (isSame(x+1, y)) {
                    pushIfSame(x-1 , y+1, x-1 , y);
                    pushIfSame(x-1 , y-1, x-1 , y);
                    pushIfSame(x+2 , y+1, x+2 , y);
                    pushIfSame(x+2 , y-1, x+2 , y);
                    pushIfSame(x-2 , y  , x-1 , y);
                    pushIfSame(x+3 , y  , x+2 , y);
                }

                // For a gap at x+1 between two same-coloured pieces, a piece from either side row
                // fills it.
                if (isSame(x+2 , y)) {
                    pushIfSame(x+1 , y-1, x+1 , y);
                    pushIfSame(x+1 , y+1, x+1 , y);
                }
            }

            // Only the neighbours at x+1 and at y+1 are tested, and only in this pass, so each
            // adjacent pair is tested once.
            if (mode == (Point.Modifier)Point.Horizontal) {
                pushIfCombo(x, y, x+1, y);
                pushIfCombo(x, y, x, y+1);
            }
        }
    }
}
