/*
 * Drives running tweens once per frame as a MonoBehaviour. runAction binds an action to a
 * UTweenable and adds it to the running list, or runs an immediate step at once. Update counts
 * down each running action and applies its interpolated value. When an action's time is up, Update
 * removes it, snaps it to its end value, detaches it, and starts the next or repeated step.
 * Callbacks of finished actions are collected and called only after all of the frame's removals
 * are done, so a callback can start or stop actions without disturbing the running list while it
 * is being walked.
 */
using System.Collections.Generic;
using UnityEngine;

public class UTweenManager : MonoBehaviour
{
    private readonly List<UTweenAction> _running = new List<UTweenAction>();
    private const bool DEBUG_FIND_DUPLICATES = false;
    private readonly List<CallbackVoid> callbacks = new List<CallbackVoid>();

    public UTweenManager()
    {
    }

    private void finishTask(UTweenAction action)
    {
        // Writes the exact end value and bypasses the ease curve, so the last frame is not left at
        // a partial value.
        if (action._tween)
            action.tweenActionSet(1.0f);

        UTweenable node = action._node;
        if (node != null)
        {
            node.onActionDetachFromNode(action);
        }

        if (action._callback != null)
        {
            callbacks.Add(action._callback);
        }

        // A linked next step takes precedence over the repeat link; the next step is started on
        // the same node.
        if (action._nextAction != null)
        {
            runAction(node, action._nextAction);
        }
        else if (action._repeatNext != null)
        {
            // Counts passes: a count of 1 stops after this pass, while RepeatForever keeps going
            // regardless.
            action._repeatTimes--;
            if ((action._repeatTimes > 0) || (action._repeateForever))
            {
                runAction(node, action._repeatNext);
            }
        }
    }

    private void runImmediateAction(UTweenable node, UTweenAction action)
    {
        // Immediate callbacks run synchronously here, unlike the deferred callbacks of timed
        // actions.
        if (action._callback != null)
        {
            action._node = node;
            action._callback();
        }

        if (action._nextAction != null)
        {
            runAction(node, action._nextAction);
        }
        else if (action._repeatNext != null)
        {
            action._repeatTimes--;
            if ((action._repeatTimes > 0) || (action._repeateForever))
            {
                runAction(node, action._repeatNext);
            }
        }
    }

    public void runAction(UTweenable node, UTweenAction action, int actionTag = 0)
    {
        // A null node or action is ignored without a message, which also ends a chain whose node
        // is null.
        if ((node == null) || (action == null))
        {
            return;
        }

        if (actionTag != 0)
        {
            action.tag = actionTag;
        }

        if (action._immediate)
        {
            runImmediateAction(node, action);
        }
        else
        {
            // A node may be driven by only one manager. The log reports a conflict, but this
            // manager still takes over the node.
            if (node._manager != null && node._manager != this)
            {
                Debug.LogError("Animation one Tweenable in different managers=" + node.gameObject.name);
            }

            node._manager = this;
            // Attaching captures the start value now, so a chained step starts from wherever the
            // previous step left the node.
            node.onActionAttachOnNode(action);
            _running.Add(action);
        }
    }

    public void delayTime(float delay, CallbackVoid callback)
    {
        // This delay has no node, so it is never attached or detached; its callback still runs
        // through finishTask.
        UTweenAction action = UTweenAction.DelayTime(delay);
        action._callback = callback;
        _running.Add(action);
    }

    public void stopAction(UTweenAction action, UTweenable node)
    {
        // Stopping skips the callback and any linked or repeated steps, and it leaves the field at
        // its current value.
        _running.Remove(action);
        if (node != null)
        {
            node.onActionDetachFromNode(action);
        }
    }

    public void stopAllActions(UTweenable node)
    {
        if (node == null)
        {
            return;
        }

        int len = node._actions.Count;
        // Iterates backwards because each stop removes the action from node._actions.
        for (int i = len - 1; i >= 0; i--)
        {
            stopAction(node._actions[i], node);
        }
    }

    public void stopAllActionsByTag(UTweenable node, int actionTag)
    {
        if (node == null)
        {
            return;
        }

        int len = node._actions.Count;
        for (int i = len - 1; i >= 0; i--)
        {
            UTweenAction task = node._actions[i];
            if (task.tag == actionTag)
            {
                stopAction(task, node);
            }
        }
    }

    public void stopAllActionsByField(UTweenable node, UTweenAction.Field field)
    {
        if (node == null)
        {
            return;
        }

        int len = node._actions.Count;
        for (int i = len - 1; i >= 0; i--)
        {
            UTweenAction task = node._actions[i];
            if (task._field == field)
            {
                stopAction(task, node);
            }
        }
    }

    private void Update()
    {
        if (_running.Count == 0)
            return;

        float dt = Time.deltaTime;

        List<int> removeIndexes = null;

        if (callbacks.Count > 0)
        {
            // Clears the previous frame's callbacks, which were already called at the end of the
            // previous Update.
            callbacks.Clear();
        }

        int len = _running.Count;
        for (int i = 0; i < len; i++)
        {
            UTweenAction task = _running[i];

            // Example: an action with 0.1 s left and dt 0.016 moves to 0.084. Once _timeLeft
            // reaches zero or below, tweenAction clamps it and the action is marked for removal.
            task._timeLeft -= dt;
            if (task._tween)
            {
                task.tweenAction();
            }

            if (task._timeLeft <= 0)
            {
                if (removeIndexes == null)
                    removeIndexes = new List<int>();

                removeIndexes.Add(i);
            }
        }

        if (removeIndexes != null)
        {
            int count = removeIndexes.Count;
            UTweenAction[] removedTasks = new UTweenAction[count];

            // Removal goes from the highest index down so the earlier indices stay valid.
            // finishTask then runs in the original order, and any steps it starts are appended and
            // first advance on the next frame.
            for (int i = count - 1; i >= 0; i--)
            {
                int index = removeIndexes[i];
                removedTasks[i] = _running[index];
                _running.RemoveAt(index);
            }

            for (int i = 0; i < count; i++)
            {
                finishTask(removedTasks[i]);
            }
        }

        for (int i = 0; i < callbacks.Count; i++)
        {
            callbacks[i]();
        }
    }
}
