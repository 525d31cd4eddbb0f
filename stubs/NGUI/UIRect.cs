// Stand-in for NGUI's UIRect and UIRoot, written for this project's callers: anchors with their
// layout maths, the alpha chain and the life cycle that NGUI widgets and panels share. Nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target { get; set; }
        public float relative;
        public int absolute;

        public AnchorPoint() { }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            Set(relative, absolute);
        }
    }

    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    protected bool mStarted;

    public abstract float alpha { get; set; }

    public virtual float finalAlpha
    {
        get
        {
            UIRect p = parent;
            return alpha * (p != null ? p.finalAlpha : 1f);
        }
    }

    public UIRect parent
    {
        get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent) : null; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    internal bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    // Corners are bottom-left, top-left, top-right, bottom-right.
    public abstract Vector3[] localCorners { get; }

    public abstract Vector3[] worldCorners { get; }

    // Sides are left, top, right and bottom middles, in relativeTo's space (world space when null).
    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3[] s = { (c[0] + c[1]) * 0.5f, (c[1] + c[2]) * 0.5f, (c[2] + c[3]) * 0.5f, (c[3] + c[0]) * 0.5f };
        if (relativeTo != null)
        {
            for (int i = 0; i < 4; i++) s[i] = relativeTo.InverseTransformPoint(s[i]);
        }
        return s;
    }

    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    public void ResetAnchors()
    {
        UpdateAnchors();
    }

    protected abstract void OnAnchor();

    // Moves each anchored side (given in the parent's space) to its target's side.
    protected void ApplyAnchors(ref float left, ref float right, ref float bottom, ref float top)
    {
        Transform p = transform.parent;
        if (leftAnchor.target != null) left = AnchorValue(leftAnchor, true, p);
        if (rightAnchor.target != null) right = AnchorValue(rightAnchor, true, p);
        if (bottomAnchor.target != null) bottom = AnchorValue(bottomAnchor, false, p);
        if (topAnchor.target != null) top = AnchorValue(topAnchor, false, p);
    }

    static float AnchorValue(AnchorPoint a, bool horizontal, Transform relativeTo)
    {
        Vector3[] s = TargetSides(a.target, relativeTo);
        float from = horizontal ? s[0].x : s[3].y;
        float to = horizontal ? s[2].x : s[1].y;
        return from + (to - from) * a.relative + a.absolute;
    }

    static Vector3[] TargetSides(Transform t, Transform relativeTo)
    {
        UIRect r = t.GetComponent<UIRect>();
        if (r != null) return r.GetSides(relativeTo);
        UIRoot root = t.GetComponent<UIRoot>();
        Vector2 half = root != null ? root.viewSize * 0.5f : Vector2.zero;
        Vector3[] s = { new Vector3(-half.x, 0f), new Vector3(0f, half.y), new Vector3(half.x, 0f), new Vector3(0f, -half.y) };
        for (int i = 0; i < 4; i++)
        {
            s[i] = t.TransformPoint(s[i]);
            if (relativeTo != null) s[i] = relativeTo.InverseTransformPoint(s[i]);
        }
        return s;
    }

    protected virtual void Awake() { }

    protected virtual void OnEnable()
    {
        OnInit();
        if (updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors();
    }

    protected virtual void OnInit() { }

    protected virtual void Start()
    {
        mStarted = true;
        OnStart();
        UpdateAnchors();
    }

    protected virtual void OnStart() { }

    public void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors();
        OnUpdate();
    }

    protected virtual void OnUpdate() { }

    protected virtual void OnDisable() { }

    internal virtual void ParentHasChanged() { }
}

/// <summary>
/// NGUI's UIRoot rescales its transform every frame to 2/activeHeight so that virtual pixels fit
/// the camera; this one never touches its transform and only reports sizes.
/// </summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight
    {
        // Any style but Flexible gives manualHeight on every platform here, whereas NGUI's UIRoot
        // treats ConstrainedOnMobiles as Flexible outside mobile builds and the editor.
        get { return scalingStyle == Scaling.Flexible ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight; }
    }

    public float pixelSizeAdjustment
    {
        get { return (float)activeHeight / Mathf.Max(1, Screen.height); }
    }

    // The screen in virtual pixels.
    internal Vector2 viewSize
    {
        get { return new Vector2(Screen.width * pixelSizeAdjustment, activeHeight); }
    }

    internal static Vector2 ViewSizeFor(Transform t)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(t);
        return root != null ? root.viewSize : new Vector2(Screen.width, Screen.height);
    }
}
