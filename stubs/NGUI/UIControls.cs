// Stand-in for NGUI's UIButton, UIProgressBar, UIToggle, UIInput, UICamera, UIDragDropItem and
// EventDelegate, written for this project's callers. UICamera has no camera here: its static Press,
// Drag, Release and Click (not NGUI members) send NGUI's touch messages (OnPress, OnDragStart,
// OnDrag, OnDragEnd, OnDrop, OnClick) to the objects they are given.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public bool Execute()
    {
        if (mCallback == null) return false;
        mCallback();
        return true;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list)
        {
            if (d.mCallback != null && d.mCallback.Equals(callback)) return d;
        }
        var ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null) d.Execute();
        }
    }
}

public class UIButton : MonoBehaviour
{
    enum State { Normal, Pressed, Disabled }

    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public Sprite normalSprite2D;
    public Sprite hoverSprite2D;
    public Sprite pressedSprite2D;
    public Sprite disabledSprite2D;

    [SerializeField] bool mIsEnabled = true;
    bool mColorSaved;
    Color mDefaultColor;

    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            if (mIsEnabled == value) return;
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    // Shows the state on this object's widget: the state's sprite if set, the disabled colour (alpha kept).
    void SetState(State state)
    {
        UI2DSprite sprite = GetComponent<UI2DSprite>();
        Sprite sp = state == State.Disabled ? disabledSprite2D : state == State.Pressed ? pressedSprite2D : normalSprite2D;
        if (sprite != null && sp != null) sprite.sprite2D = sp;
        UIWidget w = GetComponent<UIWidget>();
        if (w == null) return;
        if (!mColorSaved)
        {
            mColorSaved = true;
            mDefaultColor = w.color;
        }
        Color c = state == State.Disabled ? disabledColor : mDefaultColor;
        c.a = w.color.a;
        w.color = c;
    }

    void OnPress(bool pressed)
    {
        // This stub has no hover state (hoverSprite2D is never shown) and switches states at once,
        // unlike NGUI, which fades between state colours over a short duration.
        if (isEnabled) SetState(pressed ? State.Pressed : State.Normal);
    }

    void OnClick()
    {
        // NGUI sets UIButton.current to this button while onClick runs, but this stub has no such
        // field, so handlers cannot read it.
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIProgressBar : MonoBehaviour
{
    static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            value = Mathf.Clamp01(value);
            if (mValue == value) return;
            // Unlike NGUI, this stub updates no foreground or thumb widget for the new value, so
            // only the number changes.
            mValue = value;
            if (current != null) return;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }
}

public class UIToggle : MonoBehaviour
{
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive = true;
    bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else Set(value, true);
        }
    }

    public void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive, true);
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    public void Set(bool state, bool notify = true)
    {
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            return;
        }
        if (mIsActive == state) return;
        // This stub has no toggle groups and no checkmark sprite, unlike NGUI, which turns off the
        // other toggles of a group, fades the active sprite and sets UIToggle.current while
        // onChange runs.
        mIsActive = state;
        if (notify) EventDelegate.Execute(onChange);
    }
}

public class UIInput : MonoBehaviour
{
    [SerializeField] string mValue = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }
}

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public GameObject pressed;
        public GameObject current;
        public Vector2 delta;
        public Vector2 totalDelta;
        public bool dragStarted;
    }

    const float DragThreshold = 4f;

    public static Vector3 lastWorldPosition;
    public static MouseOrTouch currentTouch;
    public static GameObject hoveredObject;

    public static void Press(GameObject go, Vector3 worldPosition)
    {
        currentTouch = new MouseOrTouch { pressed = go, current = go };
        hoveredObject = go;
        lastWorldPosition = worldPosition;
        Send(go, "OnPress", true);
    }

    // Moves the touch by delta screen pixels to worldPosition, over the given object if any.
    public static void Drag(Vector2 delta, Vector3 worldPosition, GameObject over = null)
    {
        MouseOrTouch t = currentTouch;
        if (t == null || t.pressed == null) return;
        lastWorldPosition = worldPosition;
        if (over != null) t.current = hoveredObject = over;
        t.delta = delta;
        t.totalDelta += delta;
        if (!t.dragStarted && t.totalDelta.magnitude > DragThreshold)
        {
            t.dragStarted = true;
            Send(t.pressed, "OnDragStart", null);
        }
        if (t.dragStarted) Send(t.pressed, "OnDrag", delta);
    }

    public static void Release()
    {
        MouseOrTouch t = currentTouch;
        if (t == null) return;
        if (t.pressed != null)
        {
            if (t.dragStarted)
            {
                Send(t.pressed, "OnDragEnd", null);
                if (t.current != null && t.current != t.pressed) Send(t.current, "OnDrop", t.pressed);
            }
            Send(t.pressed, "OnPress", false);
            if (!t.dragStarted) Send(t.pressed, "OnClick", null);
        }
        currentTouch = null;
    }

    public static void Click(GameObject go)
    {
        Press(go, go.transform.position);
        Release();
    }

    static void Send(GameObject go, string message, object arg)
    {
        if (go == null) return;
        if (arg == null) go.SendMessage(message);
        else go.SendMessage(message, arg);
    }
}

public class UIDragDropItem : MonoBehaviour
{
    protected Transform mTrans;
    protected Transform mParent;
    protected UIRoot mRoot;
    protected UICamera.MouseOrTouch mTouch;
    protected bool mPressed;
    protected bool mDragging;
    protected UIDragScrollView mDragScrollView;

    protected virtual void Start()
    {
        mTrans = transform;
        mRoot = NGUITools.FindInParents<UIRoot>(mTrans.parent);
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void Update() { }

    protected virtual void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            mTouch = UICamera.currentTouch;
            mPressed = true;
        }
        else if (mPressed && mTouch == UICamera.currentTouch)
        {
            mPressed = false;
        }
    }

    protected virtual void OnDragStart()
    {
        if (enabled && mTouch == UICamera.currentTouch) StartDragging();
    }

    public virtual void StartDragging()
    {
        if (mDragging) return;
        mDragging = true;
        mParent = mTrans.parent;
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        OnDragDropStart();
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (!mDragging || !enabled || mTouch != UICamera.currentTouch) return;
        OnDragDropMove(mRoot != null ? delta * mRoot.pixelSizeAdjustment : delta);
    }

    protected virtual void OnDragEnd()
    {
        if (!enabled || mTouch != UICamera.currentTouch || !mDragging) return;
        OnDragDropEnd();
    }

    protected virtual void OnDragDropStart()
    {
        NGUITools.MarkParentAsChanged(gameObject);
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        mTrans.localPosition += (Vector3)delta;
    }

    // Back under the parent it was dragged from, its scroll drag re-enabled.
    protected virtual void OnDragDropEnd()
    {
        mDragging = false;
        if (mParent != null && mTrans.parent != mParent) mTrans.parent = mParent;
        if (mDragScrollView != null) mDragScrollView.enabled = true;
        NGUITools.MarkParentAsChanged(gameObject);
    }
}
