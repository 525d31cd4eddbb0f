/*
 * Finds groups of same-coloured cells to detonate. findFigures first snapshots every cell's
 * colour, then searches that snapshot three times. The first search finds horizontal and vertical
 * runs of three or more, merges intersecting runs of one colour, and keeps only merged shapes and
 * runs longer than three. The second finds 2x2 squares, and the third takes every run that is
 * left. The first two searches set found cells to 0 in the snapshot, so later searches skip those
 * cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class Core_FindFigures
{
    private Algorithm algorithm;
    
    public Core_FindFigures()
    {
    }

    public void init(ShuffleMatch3Core core)
    {
        algorithm = core.algorithm;
    }

    /// <summary>
    /// Runs found in the current search, grouped by colour.
    /// </summary>
    private readonly Dictionary<int, List<Figure>> conteiners = new Dictionary<int, List<Figure>>();
    /// <summary>
    /// Colour per point. Values of 0 or below never form runs, and erased cells are set to 0.
    /// </summary>
    private readonly Dictionary<Point, int> colorCache = new Dictionary<Point, int>();

    List<Figure> findLinesFigures(bool onlySpecialFigures, bool eraseAfterFound)
    {
        // Runs are rebuilt from the colour snapshot on each call, so cells erased by earlier
        // searches are left out.
        conteiners.Clear();

        findLines(Point.Horizontal);
        findLines(Point.Vertical);

        List<Figure> result = null;
        if (onlySpecialFigures)
        {
            result = findFiguresWithIntersections();
        }
        else
        {
            result = getAllFigures();
        }
        
        if (eraseAfterFound)
        {
            eraseUsedFigures(result);
        }

        return result;
    }

    void prepairForSearch()
    {
        colorCache.Clear();
        
        algorithm.table.forEach(
            (Cell cell, Point point) =>
           {
               int cc = Cell.getCellColor(cell);
               colorCache[point] = cc;
           }
        );
    }

    void findLinesInRows(int y, Point.Modifier mode, Point size)
    {
        // Scans one row of the mode-mapped grid. i runs one step past the last column, where no
        // colour is cached, so cc is 0 there and a run touching the edge is flushed. A run is
        // saved when the colour changes and it had at least three cells. Example: colours 2,2,2,1
        // save a line from i=0 to i=2 when i reaches 3.
        Point si = new Point();
        Point la = new Point();
        int currentColor = 0;
        int currentStrip = 0;
        for (int i = 0; i <= size.x; i++)
        {
            Point p = mode(new Point(i, y));
            int cc = 0;
            if (colorCache.ContainsKey(p))
            {
                cc = colorCache[p];
            }

            //get stripe
            if (cc != currentColor)
            {
                //if have one
                if (currentStrip >= 3)
                {
                    if (!conteiners.ContainsKey(currentColor))
                    {
                        conteiners[currentColor] = new List<Figure>();
                    }
                    var figure = new Figure(new Line(si, la), currentColor);
                    conteiners[currentColor].Add(figure);
                }
                currentColor = cc;
                if (cc > 0)
                {
                    currentStrip = 1;
                    si = p;
                }
                else
                {
                    currentStrip = 0;
                }
            }
            else if (cc > 0)
            {
                currentStrip++;
                la = p;
            }
        }
    }

    void findLines(Point.Modifier mode)
    {
        // Applying the same mapping to the table size gives the scan bounds for that orientation.
        Point end = mode(new Point(algorithm.table.width, algorithm.table.height));
        for (int y = 0; y < end.y; y++)
        {
            findLinesInRows(y, mode, end);
        }
    }

    List<Figure> getAllFigures()
    {
        List<Figure> result = new List<Figure>();
        foreach (var kv in conteiners)
        {
            List<Figure> list = kv.Value;
            foreach (Figure f in list)
            {
                if (f.lines.Count > 0)
                {
                    result.Add(f);
                }
            }
        }
        return result;
    }

    private bool isSpecialFigure(Figure f)
    {
        // A figure is special when it merged several lines or is a single line of four or more
        // cells.
        if (f.lines.Count > 1)
        {
            return true;
        }

        if(f.lines.Count == 1 && f.lines[0].size() > 3)
        {
            return true;
        }

        return false;
    }

    List<Figure> findFiguresWithIntersections()
    {
        // Within each colour every ordered pair is checked. An intersecting figure is absorbed
        // into the other and emptied, so later checks skip it, and a chain of crossings can grow
        // one figure.
        List<Figure> result = new List<Figure>();
        foreach (var kv in conteiners)
        {
            List<Figure> list = kv.Value;
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    Figure l1 = list[i];
                    Figure l2 = list[j];
                    if (i != j && l1.lines.Count != 0 && l2.lines.Count != 0 && Figure.hasIntersection(l1, l2))
                    {
                        l1.addFigure(l2);
                        l2.clear();
                    }
                }
            }

            foreach(Figure f in list)
            {
                if (isSpecialFigure(f))
                {
                    result.Add(f);
                }
            }
        }
        return result;
    }

    void eraseUsedFigure(Figure f)
    {
        f.forEach( (Point p) =>
        {
            colorCache[p] = 0;
        });
    }

    void eraseUsedFigures(List<Figure> figure)
    {
        foreach(Figure list in figure)
        {
            eraseUsedFigure(list);
        }
    }

    List<Figure> find2by2Figures()
    {
        // Checks each 2x2 block by its higher-x, higher-y corner. Four equal positive colours form
        // a figure of two two-cell lines, which is erased at once so overlapping blocks of the
        // same colour are not reported again.
        List<Figure> result = new List<Figure>();
        for(int x = 1; x < algorithm.table.width; x++)
        {
            for(int y = 1; y < algorithm.table.height; y++)
            {
                Point pTop = new Point(x - 1, y - 1);
                Point pToTopRight = new Point(x , y - 1);
                Point pToNext = new Point(x - 1, y );
                Point pToEnd = new Point(x , y );
                int color1 = colorCache[pTop];
                int color2 = colorCache[pToTopRight];
                int color3 = colorCache[pToNext];
                int color4 = colorCache[pToEnd];
                if(color1 > 0 && color1 == color2 && color2 == color3 && color3 == color4)
                {
                    var f = new Figure(new Line(pTop, pToTopRight), color1);
                    f.lines.Add(new Line(pToNext, pToEnd));
                    eraseUsedFigure(f);
                    result.Add(f);
                }
            }
        }
        
        return result;
    }

    public List<Figure> findFigures()
    {
        // The snapshot must be refreshed first because erasures from the previous call remain in
        // it. Special figures are erased before squares are searched, and the last search neither
        // merges nor erases.
        prepairForSearch();
        var result = findLinesFigures(true, true);
        result.AddRange(find2by2Figures());
        result.AddRange(findLinesFigures(false, false));
        return result;
    }
    
    
    
}
