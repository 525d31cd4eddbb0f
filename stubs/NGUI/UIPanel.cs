// Stand-in for NGUI's UIPanel, UIScrollView, UIDragScrollView, UIGrid and UITable, written for this
// project's callers: panel depth/alpha/clip region and the grouping of its widgets into draw calls
// (geometry kept, never drawn), scroll offsets and drags, grid and table layout of children.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Clipping mClipping = Clipping.None;
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    bool mRebuild = true;

    internal readonly List<UIWidget> widgets = new List<UIWidget>();
    internal readonly List<UIDrawCall> drawCalls = new List<UIDrawCall>();

    public Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    public override float alpha
    {
        get { return mAlpha; }
        set
        {
            value = Mathf.Clamp01(value);
            if (mAlpha == value) return;
            mAlpha = value;
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) w.MarkAsChanged();
        }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    // x, y: centre; z, w: size; in the panel's space, before clipOffset.
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set
        {
            if (mClipRange == value) return;
            mClipRange = value;
            mRebuild = true;
        }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset == value) return;
            mClipOffset = value;
            mRebuild = true;
        }
    }

    public void SetRect(float x, float y, float width, float height)
    {
        baseClipRegion = new Vector4(Mathf.Floor(x + 0.5f), Mathf.Floor(y + 0.5f), Mathf.Max(2f, Mathf.Floor(width + 0.5f)), Mathf.Max(2f, Mathf.Floor(height + 0.5f)));
    }

    public Vector2 GetViewSize()
    {
        if (clipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        return UIRoot.ViewSizeFor(transform);
    }

    // The visible rectangle in the panel's own space.
    internal Rect viewRect
    {
        get
        {
            Vector2 size = GetViewSize();
            Vector2 centre = mClipOffset + (clipping != Clipping.None ? new Vector2(mClipRange.x, mClipRange.y) : Vector2.zero);
            return new Rect(centre - size * 0.5f, size);
        }
    }

    public override Vector3[] localCorners
    {
        get
        {
            Rect v = viewRect;
            return new[] { new Vector3(v.xMin, v.yMin), new Vector3(v.xMin, v.yMax), new Vector3(v.xMax, v.yMax), new Vector3(v.xMax, v.yMin) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    protected override void OnAnchor()
    {
        if (clipping == Clipping.None) return;
        Rect v = viewRect;
        Vector3 pos = transform.localPosition;
        float l = pos.x + v.xMin, r = pos.x + v.xMax, b = pos.y + v.yMin, t = pos.y + v.yMax;
        ApplyAnchors(ref l, ref r, ref b, ref t);
        baseClipRegion = new Vector4((l + r) * 0.5f - pos.x - mClipOffset.x, (b + t) * 0.5f - pos.y - mClipOffset.y, r - l, t - b);
    }

    internal void AddWidget(UIWidget w)
    {
        if (widgets.Contains(w)) return;
        widgets.Add(w);
        mRebuild = true;
    }

    internal void RemoveWidget(UIWidget w)
    {
        if (widgets.Remove(w)) mRebuild = true;
    }

    public void Refresh()
    {
        mRebuild = true;
        LateUpdate();
    }

    void LateUpdate()
    {
        bool changed = mRebuild;
        widgets.RemoveAll(w => w == null);
        foreach (UIWidget w in widgets.ToArray())
        {
            if (w.UpdateGeometry()) changed = true;
        }
        if (changed) Rebuild();
    }

    // Widgets in depth order; neighbours sharing material, texture and shader share a draw call.
    void Rebuild()
    {
        mRebuild = false;
        widgets.Sort((a, b) => a.depth.CompareTo(b.depth));
        drawCalls.Clear();
        UIDrawCall dc = null;
        foreach (UIWidget w in widgets)
        {
            if (!w.enabled || !w.gameObject.activeInHierarchy) continue;
            Material m = w.material;
            Texture tex = w.mainTexture;
            Shader sh = w.shader;
            if (dc == null || dc.baseMaterial != m || dc.mainTexture != tex || dc.shader != sh)
            {
                dc = new UIDrawCall { baseMaterial = m, mainTexture = tex, shader = sh };
                drawCalls.Add(dc);
            }
            dc.widgetCount++;
            dc.verts.AddRange(w.verts);
            dc.uvs.AddRange(w.uvs);
            dc.cols.AddRange(w.cols);
            w.drawCall = dc;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    UIPanel mPanel;
    bool mPressed;
    bool mDragStarted;

    public UIPanel panel
    {
        get { return mPanel != null ? mPanel : (mPanel = GetComponent<UIPanel>()); }
    }

    // The content's widgets, in the scroll view's space.
    public Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        // NGUI also updates the scroll view's scroll bars here, but this stub has none.
        if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
    }

    // Puts the content's pivot point on the view's pivot point.
    public void ResetPosition()
    {
        Bounds b = bounds;
        Rect v = ViewRect();
        Vector2 p = NGUIMath.GetPivotOffset(contentPivot);
        MoveRelative(new Vector3(v.xMin + v.width * p.x - (b.min.x + b.size.x * p.x), v.yMin + v.height * p.y - (b.min.y + b.size.y * p.y), 0f));
    }

    // Brings the content back within the view: content smaller than the view is placed by the
    // pivot, larger content may not leave a gap at either edge.
    public void UpdatePosition()
    {
        Bounds b = bounds;
        Rect v = ViewRect();
        Vector2 p = NGUIMath.GetPivotOffset(contentPivot);
        float dx = Constrain(b.min.x, b.max.x, v.xMin, v.xMax, p.x), dy = Constrain(b.min.y, b.max.y, v.yMin, v.yMax, p.y);
        if (dx != 0f || dy != 0f) MoveRelative(new Vector3(dx, dy, 0f));
    }

    static float Constrain(float min, float max, float viewMin, float viewMax, float pivot)
    {
        if (max - min <= viewMax - viewMin) return viewMin + (viewMax - viewMin) * pivot - (min + (max - min) * pivot);
        if (min > viewMin) return viewMin - min;
        if (max < viewMax) return viewMax - max;
        return 0f;
    }

    // This stand-in has no spring motion, so there is nothing to stop.
    public void DisableSpring() { }

    Rect ViewRect()
    {
        return panel != null ? panel.viewRect : new Rect(-UIRoot.ViewSizeFor(transform) * 0.5f, UIRoot.ViewSizeFor(transform));
    }

    internal void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mDragStarted = false;
        }
        else if (mPressed)
        {
            mPressed = false;
            if (!mDragStarted) return;
            UpdatePosition();
            // NGUI springs out-of-bounds content back over several frames, but here UpdatePosition
            // moves it at once.
            if (onDragFinished != null) onDragFinished();
        }
    }

    internal void Drag(Vector2 delta)
    {
        if (!mPressed || !enabled) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        // Unlike NGUI, this stub does not limit the drag to the scroll view's movement axis and
        // leaves no momentum after release, so content follows the touch on both axes and stops
        // dead.
        MoveRelative(delta * (root != null ? root.pixelSizeAdjustment : 1f));
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView { get; set; }

    void Start()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }

    void OnPress(bool pressed)
    {
        if (enabled && scrollView != null) scrollView.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && scrollView != null) scrollView.Drag(delta);
    }
}

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Arrangement { Horizontal, Vertical }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public OnReposition onReposition;

    protected virtual void Start()
    {
        Reposition();
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = NGUIMath.ChildList(transform, hideInactive, (int)sorting);
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    // Cells of cellWidth x cellHeight, maxPerLine to a line (0: one line), then shifted to the pivot.
    public virtual void Reposition()
    {
        List<Transform> list = NGUIMath.ChildList(transform, hideInactive, (int)sorting);
        int maxCol = 0, maxRow = 0;
        for (int i = 0; i < list.Count; i++)
        {
            int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
            int col = arrangement == Arrangement.Horizontal ? a : b, row = arrangement == Arrangement.Horizontal ? b : a;
            maxCol = Mathf.Max(maxCol, col);
            maxRow = Mathf.Max(maxRow, row);
            list[i].localPosition = new Vector3(cellWidth * col, -cellHeight * row, list[i].localPosition.z);
        }
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        Vector3 shift = new Vector3(maxCol * cellWidth * po.x, -maxRow * cellHeight * (1f - po.y), 0f);
        foreach (Transform t in list) t.localPosition -= shift;
        if (onReposition != null) onReposition();
    }
}

public class UITable : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Direction { Down, Up }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;

    bool mReposition;

    public bool repositionNow
    {
        get { return mReposition; }
        set { mReposition = value; }
    }

    protected virtual void Start()
    {
        Reposition();
    }

    void LateUpdate()
    {
        if (mReposition) Reposition();
    }

    // Each child sized by its widgets; columns as wide as their widest cell, rows as tall as their
    // tallest, padding around every cell (columns 0: one row).
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = NGUIMath.ChildList(transform, hideInactive, (int)sorting);
        int n = list.Count, cols = columns > 0 ? columns : Mathf.Max(1, n), rows = (n + cols - 1) / cols;
        var bounds = new Bounds[n];
        var colW = new float[cols];
        var rowH = new float[Mathf.Max(1, rows)];
        for (int i = 0; i < n; i++)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
            colW[i % cols] = Mathf.Max(colW[i % cols], bounds[i].size.x);
            rowH[i / cols] = Mathf.Max(rowH[i / cols], bounds[i].size.y);
        }
        for (int i = 0; i < n; i++)
        {
            float x = padding.x, y = padding.y;
            for (int c = 0; c < i % cols; c++) x += colW[c] + padding.x * 2f;
            for (int r = 0; r < i / cols; r++) y += rowH[r] + padding.y * 2f;
            Bounds b = bounds[i];
            float py = direction == Direction.Down ? -y - b.max.y : y - b.min.y;
            list[i].localPosition = new Vector3(x - b.min.x, py, list[i].localPosition.z);
        }
        if (onReposition != null) onReposition();
    }
}
