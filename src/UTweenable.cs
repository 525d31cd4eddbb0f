/*
 * Acts as the target of tweens on one GameObject, offering get/set pairs for position, scale,
 * rotation, sprite or widget alpha, and progress-bar value. When UTweenManager attaches an action,
 * onActionAttachOnNode binds the matching pair to it, reads the start value, and turns a relative
 * end value into an absolute one. The node keeps each attached action in _actions, so the manager
 * can stop them by tag or by field, and stops all of them when the object is destroyed. Components
 * are looked up on first use and cached.
 */
using System.Collections.Generic;
using UnityEngine;

public class UTweenable : MonoBehaviour
{
    /// <summary>
    /// The actions currently attached; each is added on attach and removed by
    /// onActionDetachFromNode.
    /// </summary>
    public List<UTweenAction> _actions = new List<UTweenAction>();

    [System.NonSerialized]
    public UTweenManager _manager;

    /// <summary>
    /// The last rotation written or first read. getRotation returns it, so tweens see the value
    /// they set rather than the transform's angle normalized to 0..360.
    /// </summary>
    private float _virtual_rotation;
    private bool _has_virtual_rotation;

    Transform mTrans;
    UIRect _cached_rect;
    SpriteRenderer _cached_sprite;

    /// <summary>
    /// When set, position tweens move the UIRect by an offset instead of writing localPosition.
    /// </summary>
    public bool AnchoredUIWidgetMode;

    UIProgressBar _cached_progress_bar;

// cached properties

    private Transform cachedTransform
    {
        get
        {
            if (mTrans == null) mTrans = transform;
            return mTrans;
        }
    }

    private UIRect uirect
    {
        get
        {
            // If the component is missing, the cached field stays null and the lookup repeats on
            // each access.
            if (_cached_rect == null) _cached_rect = GetComponent<UIRect>();
            return _cached_rect;
        }
    }

    private SpriteRenderer sprite
    {
        get
        {
            if (_cached_sprite == null) _cached_sprite = GetComponent<SpriteRenderer>();
            return _cached_sprite;
        }
    }

    private UIProgressBar progressBar
    {
        get
        {
            if (_cached_progress_bar == null) _cached_progress_bar = GetComponent<UIProgressBar>();
            return _cached_progress_bar;
        }
    }

    public UTweenable()
    {
    }

    private void OnDestroy()
    {
        // Stops the attached actions so the manager does not keep tweening a destroyed object;
        // their callbacks and linked steps do not run.
        if (_manager != null)
        {
            _manager.stopAllActions(this);
        }
        _manager = null;
    }

    public void UpdateAnchors()
    {
        if (uirect != null) uirect.UpdateAnchors();
    }

    public void onActionDetachFromNode(UTweenAction action)
    {
        // Called when an action finishes or is stopped, after which the action no longer refers to
        // this node.
        action._node = null;
        _actions.Remove(action);
    }

// position

    public void setPosition(Vector2 vec)
    {
        Transform trans = cachedTransform;
        Vector3 restoredZ = trans.localPosition;

        // The target is absolute, so it is turned into a delta from the current local position: a
        // target of (100, 50) from (80, 50) moves the rect by (20, 0).
        if (AnchoredUIWidgetMode)
        {
            vec.x -= restoredZ.x;
            vec.y -= restoredZ.y;

            NGUIMath.MoveRect(uirect, vec.x, vec.y);
        }
        else
        {

            // Only x and y are replaced; the existing z is kept.
            restoredZ.x = vec.x;
            restoredZ.y = vec.y;

            trans.localPosition = restoredZ;
        }
    }

    public Vector2 getPosition()
    {
        var pos = cachedTransform.localPosition;
        return new Vector2(pos.x, pos.y);
    }

// scale

    public void setScale(Vector2 vec)
    {
        Transform trans = cachedTransform;
        Vector3 localScale = trans.localScale;
        localScale.x = vec.x;
        localScale.y = vec.y;
        trans.localScale = localScale;
    }

    public Vector2 getScale()
    {
        var scale = cachedTransform.localScale;
        return new Vector2(scale.x, scale.y);
    }

// sprite & widget alpha

    public void setAlphaSprite(float value)
    {
        SpriteRenderer sprite = this.sprite;
        Color color = sprite.color;
        color.a = value;
        sprite.color = color;
    }

    public float getAlphaSprite()
    {
        return sprite.color.a;
    }

    public void setAlphaWidget(float value)
    {
        this.uirect.alpha = value;
    }

    public float getAlphaWidget()
    {
        return this.uirect.alpha;
    }

// sprite rotation

    public void setRotation(float rotation)
    {
        // The requested angle is kept as given, because the transform stores it only as a
        // normalized quaternion.
        _virtual_rotation = rotation;

        Vector3 angles = cachedTransform.localRotation.eulerAngles;
        angles.z = rotation;
        cachedTransform.localRotation = Quaternion.Euler(angles);
    }

    public float getRotation()
    {
        // On the first read, the angle comes from the transform; later reads return the cached
        // value, which setRotation keeps current.
        if (!_has_virtual_rotation)
        {
            Vector3 angles = cachedTransform.localRotation.eulerAngles;
            float final_rotation = angles.z;
            _virtual_rotation = final_rotation;
            _has_virtual_rotation = true;
        }

        return _virtual_rotation;
    }

    public void setProgressValue(float value)
    {
        progressBar.value = value;
    }

    public float getProgressValue()
    {
        return progressBar.value;
    }

    /// <summary>
    /// Logs each attached action that tweens the same field as the given one, with both tags.
    /// </summary>
    public void debugFindDuplicateActions(UTweenAction action)
    {
        if (action._field != UTweenAction.Field.None)
        {
            foreach (UTweenAction runningAction in _actions)
            {
                if (runningAction._field == action._field)
                {
                    Debug.Log("Action Duplicate field=" + action._field.ToString() + " runningTag=" + runningAction.tag + " newTag=" + action.tag);
                }
            }
        }
    }

    public void onActionAttachOnNode(UTweenAction action)
    {
        _actions.Add(action);

        action._node = this;
        // Resetting the time here lets a step restart from its full duration when a repeat
        // attaches it again.
        action._timeLeft = action._duration;

        if (action._field != UTweenAction.Field.None)
        {
            if (action._field_vector)
            {
                // Only Position and Scale have vector bindings here.
                if (action._field == UTweenAction.Field.Position)
                {
                    action._vector_getter = getPosition;
                    action._vector_setter = setPosition;
                }
                else if (action._field == UTweenAction.Field.Scale)
                {
                    action._vector_getter = getScale;
                    action._vector_setter = setScale;
                }

                Vector2 start_value = action._vector_getter();
                action._start_value_vector = new Vector2(start_value.x, start_value.y);
                // Writes the start value back at once, before the first frame advances.
                action._vector_setter(new Vector2(start_value.x, start_value.y));

                if (action._relative)
                {
                    if (!action._has_relative_end_value)
                    {
                        // The original offset is saved only the first time, so each repeat adds
                        // the same offset to its new start: MoveBy (10, 0) from (5, 0) ends at
                        // (15, 0), and the next pass from (15, 0) ends at (25, 0).
                        action._relative_end_value_vector = new Vector2(action._end_value_vector.x, action._end_value_vector.y);
                        action._has_relative_end_value = true;
                    }

                    action._end_value_vector = action._relative_end_value_vector + start_value;
                }

            }
            else
            {
                if (action._field == UTweenAction.Field.AlphaSprite)
                {
                    action._float_getter = getAlphaSprite;
                    action._float_setter = setAlphaSprite;
                }
                else if (action._field == UTweenAction.Field.Rotation)
                {
                    action._float_getter = getRotation;
                    action._float_setter = setRotation;
                }
                else if (action._field == UTweenAction.Field.AlphaWidget)
                {
                    action._float_getter = getAlphaWidget;
                    action._float_setter = setAlphaWidget;
                }
                else if (action._field == UTweenAction.Field.ProgressValue)
                {
                    action._float_getter = getProgressValue;
                    action._float_setter = setProgressValue;
                }

                float start_value = action._float_getter();
                action._start_value_float = start_value;

                if (action._relative)
                {
                    if (!action._has_relative_end_value)
                    {
                        // Works as in the vector case: RotateBy 90 from 30 ends at 120, and a
                        // repeat ends at 210.
                        action._relative_end_value_float = action._end_value_float;
                        action._has_relative_end_value = true;
                    }

                    action._end_value_float = action._relative_end_value_float + start_value;
                }
            }
        }
    }
}
