/*
 * Describes one step of a tween and builds chains of such steps. Static factories create field
 * tweens, delays and immediate callbacks; then() links steps into a singly linked list through
 * _nextAction, and Repeat or RepeatForever loop a chain by pointing its last step back at the
 * head. An action has no target until UTweenable.onActionAttachOnNode binds its getter and setter
 * delegates and captures the start value. After that, UTweenManager lowers _timeLeft each frame
 * and calls tweenAction, which turns the remaining time into a 0..1 progress, passes it through
 * the optional ease curve, and writes the interpolated value through the bound setter.
 */
using System;
using UnityEngine;

public class UTweenAction
{
    /// <summary>
    /// Total time in seconds. _timeLeft counts down from it and is reset to it each time the action
    /// is attached to a node, so a repeated step restarts from its full length.
    /// </summary>
    public float _duration;
    public float _timeLeft;
    /// <summary>
    /// Set only for zero-length callback steps; the manager runs these at once instead of putting
    /// them in its running list.
    /// </summary>
    public bool _immediate;

    public Field _field;
    /// <summary>
    /// Chooses between the Vector2 path and the float path for start values, end values and
    /// setters.
    /// </summary>
    public bool _field_vector;

    /// <summary>
    /// True for field tweens; only these are interpolated each frame and snapped to their end value
    /// when they finish.
    /// </summary>
    public bool _tween;
    public CallbackVoid _callback;

    public UTweenAction _nextAction;

    /// <summary>
    /// Set only on the last action of a repeated chain, pointing back at the chain head.
    /// _repeatTimes is decremented on each pass, and the loop continues while it stays above zero
    /// or while _repeateForever is set.
    /// </summary>
    public UTweenAction _repeatNext;
    public int _repeatTimes;
    public bool _repeateForever;

    public UTweenable _node;

    public TweenGetFloat _float_getter;
    public TweenGetVector _vector_getter;

    public TweenSetFloat _float_setter;
    public TweenSetVector _vector_setter;

    /// <summary>
    /// When set, this replaces linear interpolation for vector fields; MoveToBezier uses it so the
    /// position follows a curve.
    /// </summary>
    public CustomVectorModifier customVectorModifier;

    public float _start_value_float;
    public Vector2 _start_value_vector;

    public bool _relative;

    /// <summary>
    /// Holds the original relative offset, so a repeated MoveBy or RotateBy adds the same offset to
    /// its new start value instead of compounding it.
    /// </summary>
    public float _relative_end_value_float;
    public Vector2 _relative_end_value_vector;
    public bool _has_relative_end_value;

    public float _end_value_float;
    public Vector2 _end_value_vector;

    /// <summary>
    /// runAction assigns a nonzero tag here, and UTweenManager.stopAllActionsByTag matches on it.
    /// </summary>
    public int tag;
    public AnimationCurve _ease;

    /// <summary>
    /// Private, so actions can only be built through the static factories below.
    /// </summary>
    private UTweenAction()
    {
    }

    public void tweenAction()
    {
        // _timeLeft can drop below zero on the frame that overshoots the end, so it is clamped to
        // keep progress at 1 or below. Example: duration 2 and timeLeft 0.5 give percents 1 - 0.25
        // = 0.75. A zero duration skips the division and gives 1.
        float timeElapsed = _timeLeft;
        if (timeElapsed < 0.0f)
        {
            timeElapsed = 0.0f;
        }

        float percents = 1.0f;
        if (_duration > 0.0f)
        {
            percents = 1 - timeElapsed / _duration;
        }

        if (_ease != null)
        {
            // The curve maps linear progress to eased progress. Its output is used as it is, so a
            // curve that leaves 0..1 makes the value overshoot the start or end.
            percents = _ease.Evaluate(percents);
        }

        tweenActionSet(percents);
    }

    private float scaleBy(float start, float end, float percents)
    {
        // Linear interpolation: start 10, end 20 and percents 0.25 give 12.5.
        return start + (end - start) * percents;
    }

    private Vector2 scaleBy(Vector2 start, Vector2 end, float percents)
    {
        return new Vector2(scaleBy(start.x, end.x, percents), scaleBy(start.y, end.y, percents));
    }

    public void tweenActionSet(float percents)
    {
        // Actions with no field, such as delays, have no setter bound, so nothing is written.
        if (_field != Field.None)
        {
            if (_field_vector)
            {
                if (customVectorModifier != null)
                {
                    _vector_setter(customVectorModifier(_start_value_vector, _end_value_vector, percents));
                }
                else
                {
                    _vector_setter(scaleBy(_start_value_vector, _end_value_vector, percents));
                }
            }
            else
            {
                _float_setter(scaleBy(_start_value_float, _end_value_float, percents));
            }
        }
    }

    /// <summary>
    /// Appends after the last action reachable from this one, not directly after this one. It
    /// returns this head, so calls can be chained as a.then(b).then(c).
    /// </summary>
    public UTweenAction then(UTweenAction action)
    {
        UTweenAction last_action = getLastAction(this);
        last_action._nextAction = action;
        return this;
    }

    public enum Field
    {
        None,

        AlphaSprite,
        AlphaWidget,

        Position,
        Rotation,
        Scale,

        ProgressValue,
    }

    public delegate float TweenGetFloat();
    public delegate Vector2 TweenGetVector();

    public delegate void TweenSetFloat(float val);
    public delegate void TweenSetVector(Vector2 val);
    public delegate Vector2 CustomVectorModifier(Vector2 startPoint, Vector2 endPoint, float percents);

    /// <summary>
    /// _timeLeft starts equal to _duration; the node resets it again on attach.
    /// </summary>
    private static UTweenAction createAction(float duration)
    {
        return new UTweenAction {_duration = duration, _timeLeft = duration};
    }

    private static UTweenAction createImmediateAction()
    {
        UTweenAction action = createAction(0);
        action._immediate = true;

        return action;
    }

    private static UTweenAction createFieldAction(float duration, Field field, Vector2 end_value)
    {
        UTweenAction action = createAction(duration);
        action._field = field;
        action._field_vector = true;

        action._tween = true;
        action._end_value_vector = end_value;

        return action;
    }

    private static UTweenAction createFieldAction(float duration, Field field, float end_value)
    {
        UTweenAction action = createAction(duration);
        action._field = field;
        action._field_vector = false;

        action._tween = true;
        action._end_value_float = end_value;

        return action;
    }

    /// <summary>
    /// Follows the _nextAction links to the tail; the cost grows with the chain length.
    /// </summary>
    private static UTweenAction getLastAction(UTweenAction last_action)
    {
        while (last_action._nextAction != null)
            last_action = last_action._nextAction;

        return last_action;
    }

    /// <summary>
    /// Example: Repeat(chain, 3) marks the tail with _repeatTimes 3. Each finish decrements it to
    /// 2, then 1, then 0, so the chain runs three times in all. RepeatForever stores 0 and relies
    /// on the flag instead. If a step is linked after the tail later, it takes precedence, because
    /// the manager checks _nextAction before _repeatNext.
    /// </summary>
    private static void actionAddRepeat(UTweenAction action, int times, bool forever)
    {
        UTweenAction childAction = action;
        UTweenAction lastAction = getLastAction(action);

        lastAction._repeatNext = childAction;
        lastAction._repeatTimes = times;
        lastAction._repeateForever = forever;
    }

    public static UTweenAction DelayTime(float delay)
    {
        return createAction(delay);
    }

    /// <summary>
    /// A zero-length immediate step; the manager calls the callback at the moment the chain reaches
    /// it.
    /// </summary>
    public static UTweenAction CallFunc(CallbackVoid callback)
    {
        UTweenAction action = createImmediateAction();
        action._callback = callback;
        return action;
    }

    public static UTweenAction Repeat(UTweenAction action, int times)
    {
        actionAddRepeat(action, times, false);
        return action;
    }

    public static UTweenAction RepeatForever(UTweenAction action)
    {
        actionAddRepeat(action, 0, true);
        return action;
    }

//-----------------------

    public static UTweenAction MoveTo(float duration, Vector2 point)
    {
        return createFieldAction(duration, Field.Position, point);
    }

    public static UTweenAction MoveBy(float duration, Vector2 point)
    {
        // The end point is taken as an offset; onActionAttachOnNode adds the node's position at
        // the start to it.
        UTweenAction action = createFieldAction(duration, Field.Position, point);
        action._relative = true;

        return action;
    }

    public static UTweenAction MoveToBezier(float duration, Vector2 maxPoint, Vector2 endPoint)
    {
        // endPoint is the normal end value. The curve object, built from maxPoint, supplies the
        // path through customVectorModifier.
        QuadraticBezierCurve curve = new QuadraticBezierCurve(maxPoint);
        UTweenAction action = createFieldAction(duration, Field.Position, endPoint);
        action.customVectorModifier = curve.getNextPoint;

        return action;
    }

    public static UTweenAction RemoveFromParent()
    {
        UTweenAction action = createImmediateAction();
        // The manager sets _node just before it runs the callback, so the lambda reads the node
        // the chain is running on.
        action._callback = () =>
        {
            if (action._node != null)
            {
                UnityEngine.Object.Destroy(action._node.gameObject);
            }
        };

        return action;
    }

//-----------------------

    public static UTweenAction ScaleTo(float duration, float scale)
    {
        // Uniform scale is tweened as a vector with equal x and y.
        return createFieldAction(duration, Field.Scale, new Vector2(scale, scale));
    }

    public static UTweenAction ScaleTo(float duration, Vector2 scale)
    {
        return createFieldAction(duration, Field.Scale, scale);
    }

//----------------------

    public static UTweenAction FadeToSprite(float duration, float opacity)
    {
        return createFieldAction(duration, Field.AlphaSprite, opacity);
    }

    public static UTweenAction FadeToWidget(float duration, float opacity)
    {
        return createFieldAction(duration, Field.AlphaWidget, opacity);
    }

//---------------------

    public static UTweenAction RotateTo(float duration, float rotation)
    {
        return createFieldAction(duration, Field.Rotation, rotation);
    }

    public static UTweenAction RotateBy(float duration, float rotation)
    {
        UTweenAction action = createFieldAction(duration, Field.Rotation, rotation);
        action._relative = true;

        return action;
    }

    public static UTweenAction ProgressTo(float duration, float value)
    {
        return createFieldAction(duration, Field.ProgressValue, value);
    }

    public static UTweenAction Ease(AnimationCurve ease, UTweenAction action)
    {
        // Attaches the curve to this one action only, not to the actions linked after it.
        action._ease = ease;
        return action;
    }
}
