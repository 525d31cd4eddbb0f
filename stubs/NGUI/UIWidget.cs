// Stand-in for NGUI's UIWidget, UIDrawCall, UIBasicSprite, UI2DSprite and UILabel, written for this
// project's callers: size, depth, colour, pivot and corner maths, panel membership and the geometry
// that OnFill produces (kept in lists, never drawn); labels measure text with a fixed glyph box.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, List<Vector3> verts, List<Vector2> uvs, List<Color> cols);

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    protected Material mMat;
    protected bool mChanged = true;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;
    public OnPostFillCallback onPostFill;

    internal readonly List<Vector3> verts = new List<Vector3>();
    internal readonly List<Vector2> uvs = new List<Vector2>();
    internal readonly List<Color> cols = new List<Color>();

    public UIPanel panel { get; set; }

    public UIDrawCall drawCall { get; set; }

    public int width
    {
        get { return mWidth; }
        set { SetSize(value, keepAspectRatio == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(value / aspectRatio) : mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetSize(keepAspectRatio == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(value * aspectRatio) : mWidth, value); }
    }

    protected void SetSize(int w, int h)
    {
        w = Mathf.Max(w, 2);
        h = Mathf.Max(h, 2);
        if (w == mWidth && h == mHeight) return;
        mWidth = w;
        mHeight = h;
        MarkAsChanged();
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            if (mDepth == value) return;
            mDepth = value;
            MarkAsChanged();
        }
    }

    public Color color
    {
        get { return mColor; }
        set
        {
            if (mColor == value) return;
            mColor = value;
            MarkAsChanged();
        }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set
        {
            if (mColor.a == value) return;
            mColor.a = value;
            MarkAsChanged();
        }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 p = NGUIMath.GetPivotOffset(mPivot);
            float x0 = -p.x * mWidth, y0 = -p.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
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

    public Bounds CalculateBounds()
    {
        return CalculateBounds(null);
    }

    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] c = relativeParent == null ? localCorners : worldCorners;
        if (relativeParent != null)
        {
            for (int i = 0; i < 4; i++) c[i] = relativeParent.InverseTransformPoint(c[i]);
        }
        Bounds b = new Bounds(c[0], Vector3.zero);
        for (int i = 1; i < 4; i++) b.Encapsulate(c[i]);
        return b;
    }

    public virtual Texture mainTexture
    {
        get { return mMat != null ? mMat.mainTexture : null; }
        set { throw new System.NotImplementedException(GetType() + " has no mainTexture setter"); }
    }

    public virtual Material material
    {
        get { return mMat; }
        set
        {
            if (mMat == value) return;
            mMat = value;
            MarkAsChanged();
        }
    }

    public virtual Shader shader
    {
        get { return mMat != null ? mMat.shader : null; }
        set { throw new System.NotImplementedException(GetType() + " has no shader setter"); }
    }

    public void MarkAsChanged()
    {
        mChanged = true;
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
        Vector3 s = transform.localScale;
        transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
    }

    public virtual void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols) { }

    public void RemoveFromPanel()
    {
        if (panel != null) panel.RemoveWidget(this);
        panel = null;
        drawCall = null;
    }

    void CreatePanel()
    {
        if (panel != null || !enabled || !gameObject.activeInHierarchy) return;
        // With no UIPanel above it, panel stays null and OnUpdate looks again each frame; NGUI's
        // widget instead has UIPanel.Find create a panel for it.
        panel = NGUITools.FindInParents<UIPanel>(transform);
        if (panel != null) panel.AddWidget(this);
    }

    protected override void OnInit()
    {
        base.OnInit();
        mChanged = true;
        CreatePanel();
    }

    protected override void OnUpdate()
    {
        if (panel == null) CreatePanel();
    }

    protected override void OnDisable()
    {
        RemoveFromPanel();
        base.OnDisable();
    }

    internal override void ParentHasChanged()
    {
        RemoveFromPanel();
        CreatePanel();
    }

    protected override void OnAnchor()
    {
        Vector3 pos = transform.localPosition;
        Vector3[] c = localCorners;
        float l = pos.x + c[0].x, r = pos.x + c[2].x, b = pos.y + c[0].y, t = pos.y + c[2].y;
        ApplyAnchors(ref l, ref r, ref b, ref t);
        Vector2 po = NGUIMath.GetPivotOffset(mPivot);
        transform.localPosition = new Vector3(l + (r - l) * po.x, b + (t - b) * po.y, pos.z);
        SetSize(Mathf.FloorToInt(r - l + 0.5f), Mathf.FloorToInt(t - b + 0.5f));
    }

    // Refills the geometry lists when the widget changed; true when it did.
    internal bool UpdateGeometry()
    {
        if (!mChanged) return false;
        mChanged = false;
        verts.Clear();
        uvs.Clear();
        cols.Clear();
        if (enabled && gameObject.activeInHierarchy) OnFill(verts, uvs, cols);
        return true;
    }
}

/// <summary>
/// A plain class here, whereas NGUI's UIDrawCall is a MonoBehaviour on its own GameObject; this one
/// only holds lists and is never rendered.
/// </summary>
public class UIDrawCall
{
    public int widgetCount;
    public Shader shader;
    internal Material baseMaterial;
    internal Texture mainTexture;
    internal readonly List<Vector3> verts = new List<Vector3>();
    internal readonly List<Vector2> uvs = new List<Vector2>();
    internal readonly List<Color> cols = new List<Color>();
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Flip mFlip = Flip.Nothing;

    public Flip flip
    {
        get { return mFlip; }
        set
        {
            if (mFlip == value) return;
            mFlip = value;
            MarkAsChanged();
        }
    }
}

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] Sprite mSprite;
    [SerializeField] float mPixelSize = 1f;
    [SerializeField] bool mFixedAspect;

    public Sprite sprite2D
    {
        get { return mSprite; }
        set
        {
            if (mSprite == value) return;
            mSprite = value;
            MarkAsChanged();
        }
    }

    public float pixelSize
    {
        get { return mPixelSize; }
        set
        {
            if (mPixelSize == value) return;
            mPixelSize = value;
            MarkAsChanged();
        }
    }

    public bool fixedAspect
    {
        get { return mFixedAspect; }
        set
        {
            if (mFixedAspect == value) return;
            mFixedAspect = value;
            MarkAsChanged();
        }
    }

    public override Texture mainTexture
    {
        get { return mSprite != null ? mSprite.texture : null; }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mSprite == null) return;
        SetSize(Mathf.RoundToInt(mSprite.rect.width * mPixelSize), Mathf.RoundToInt(mSprite.rect.height * mPixelSize));
    }

    // One quad over the widget (letter-boxed to the sprite's aspect when fixedAspect), UVs flipped as asked.
    public override void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
    {
        Texture tex = mainTexture;
        if (tex == null) return;
        int offset = verts.Count;
        Rect r = mSprite.rect;
        Vector3[] c = localCorners;
        if (mFixedAspect && r.height > 0f && mHeight > 0)
        {
            float sa = r.width / r.height, wa = (float)mWidth / mHeight;
            Vector3 mid = (c[0] + c[2]) * 0.5f;
            Vector3 half = sa > wa ? new Vector3(mWidth * 0.5f, mWidth / sa * 0.5f) : new Vector3(mHeight * sa * 0.5f, mHeight * 0.5f);
            c = new[] { mid - half, mid + new Vector3(-half.x, half.y), mid + half, mid + new Vector3(half.x, -half.y) };
        }
        float u0 = r.xMin / tex.width, u1 = r.xMax / tex.width, v0 = r.yMin / tex.height, v1 = r.yMax / tex.height;
        if (mFlip == Flip.Horizontally || mFlip == Flip.Both) { float t = u0; u0 = u1; u1 = t; }
        if (mFlip == Flip.Vertically || mFlip == Flip.Both) { float t = v0; v0 = v1; v1 = t; }
        Color col = mColor;
        col.a = finalAlpha;
        Vector2[] uv = { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
        for (int i = 0; i < 4; i++)
        {
            verts.Add(c[i]);
            uvs.Add(uv[i]);
            cols.Add(col);
        }
        if (onPostFill != null) onPostFill(this, offset, verts, uvs, cols);
    }
}

/// <summary>
/// There is no OnFill override here, so UpdateGeometry leaves a label's lists empty; NGUI's label
/// fills a quad for each glyph.
/// </summary>
public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    static readonly Regex Symbols = new Regex(@"\[(?:-|/?[bisuc]|/?su[bp]|/?url(?:=[^\]]*)?|[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?)\]");

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] Color mEffectColor = Color.black;
    Vector2 mPrinted;

    public bool overflowEllipsis;
    public bool freezeSize;

    public string text
    {
        get { return mText; }
        set
        {
            value = value ?? "";
            if (mText == value) return;
            mText = value;
            ProcessText(false, true);
            MarkAsChanged();
        }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set
        {
            if (mEffectColor == value) return;
            mEffectColor = value;
            MarkAsChanged();
        }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            if (mOverflow == value) return;
            mOverflow = value;
            ProcessText(false, true);
            MarkAsChanged();
        }
    }

    public Vector2 printedSize
    {
        get
        {
            ProcessText(false, false);
            return mPrinted;
        }
    }

    // Lays the text (symbols stripped) out in glyphs of fontSize/2 by fontSize, wrapping words at the
    // width, shrinking, clamping or resizing as the overflow says; full lets it resize the widget.
    public void ProcessText(bool legacyMode, bool full)
    {
        // legacyMode has no effect in this stub, while NGUI's label uses it in its layout.
        string plain = Symbols.Replace(mText, "");
        int fs = mFontSize;
        List<string> lines;
        for (;;)
        {
            lines = Wrap(plain, mOverflow == Overflow.ResizeFreely ? float.MaxValue : mWidth, fs);
            if (mOverflow == Overflow.ShrinkContent && fs > 1 && (lines.Count * fs > mHeight || Widest(lines, fs) > mWidth))
            {
                fs--;
                continue;
            }
            break;
        }
        if (mOverflow == Overflow.ClampContent)
        {
            int max = Mathf.Max(1, mHeight / fs);
            if (lines.Count > max)
            {
                lines = lines.GetRange(0, max);
                if (overflowEllipsis) lines[max - 1] += "...";
            }
        }
        mPrinted = new Vector2(Widest(lines, fs), lines.Count * fs);
        if (!full || freezeSize) return;
        if (mOverflow == Overflow.ResizeFreely) SetSize(Mathf.CeilToInt(mPrinted.x), Mathf.CeilToInt(mPrinted.y));
        else if (mOverflow == Overflow.ResizeHeight) SetSize(mWidth, Mathf.CeilToInt(mPrinted.y));
    }

    static float Widest(List<string> lines, int fs)
    {
        int n = 0;
        foreach (string l in lines) n = Mathf.Max(n, l.Length);
        return n * fs * 0.5f;
    }

    static List<string> Wrap(string text, float width, int fs)
    {
        var lines = new List<string>();
        if (text.Length == 0) return lines;
        int perLine = width >= float.MaxValue ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt(width / (fs * 0.5f)));
        foreach (string para in text.Split('\n'))
        {
            string line = "";
            foreach (string word in para.Split(' '))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > perLine)
                {
                    lines.Add(line);
                    line = word;
                }
                else line = line.Length > 0 ? line + " " + word : word;
            }
            lines.Add(line);
        }
        return lines;
    }
}
