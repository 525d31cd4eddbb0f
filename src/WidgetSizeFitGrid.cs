/*
 * Whenever the grid repositions, resizes this object's widget to wrap a one-column UIGrid plus
 * padding, re-centres the grid, then repositions the listed tables.
 */
using UnityEngine;
using System.Collections.Generic;

public class WidgetSizeFitGrid : MonoBehaviour
{
    public UIGrid _grid;
    UIWidget _widget;

    public List<UITable> notifyTableOnResize;

    public int paddingTop;
    public int paddingBottom;
    public int paddingLeft;
    public int paddingRight;

    UIWidget widget
    {
        get
        {
            if (_widget == null)
            {
                _widget = GetComponent<UIWidget>();
            }

            return _widget;
        }
    }

    void Awake ()
    {
        _grid.onReposition += onGridChanged;
    }

    void onGridChanged ()
    {
        if (_grid == null)
        {
            return;
        }

        Transform tr = _grid.transform;
        var w = (int)_grid.cellWidth;
        // Height is one cell per child Transform, and childCount includes inactive children; width
        // is a single cell.
        var h = (int)(_grid.cellHeight * tr.childCount);


        widget.width = w + paddingLeft + paddingRight;
        widget.height = h + paddingTop + paddingBottom;

        var gridLocalPosition = tr.localPosition;
        // Shifts the grid by half the padding difference; for example, left 10 and right 4 move it
        // 3 units right.
        gridLocalPosition.x = (paddingLeft - paddingRight) * 0.5f;
        gridLocalPosition.y = (paddingBottom - paddingTop) * 0.5f;
        tr.localPosition = gridLocalPosition;

        if (notifyTableOnResize != null)
            foreach (var ntor in notifyTableOnResize)
            {
                if (ntor != null)
                {
                    ntor.Reposition();
                }
            }

        // Anchors are updated after the resize so anchored widgets follow the new size.
        widget.UpdateAnchors();
    }
}
