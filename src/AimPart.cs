/*
 * Holds one level goal. fromJSON reads the target quantity and resolves the task and tag names
 * through FeatureManager into an AimInfo, a task type and an optional tag. During play,
 * changeQuantity lowers remaining, clamped at zero, and adds consumed amounts to collected.
 * CountDown parts finish at zero remaining, while Score parts never report finished here.
 */
using System;
using UnityEngine;

[Serializable]
public class AimPart : JSONSupport
{
    public int remaining;
    public int collected;
    public int partId;
    public int slotId;
    public Mode mode;
    public AimInfo aimInfo;

    public int taskType;
    public int taskTag;
    public int scoreModeMultiplier;
    public string helperTextureId;

    public int totalOriginal = 10;

    public AimPart()
    {
    }

    public AimPart clone()
    {
        return new AimPart()
        {
            remaining = remaining,
            collected = collected,
            partId = partId,
            slotId = slotId,
            mode = mode,
            totalOriginal = totalOriginal,
            aimInfo = aimInfo,
            taskType = taskType,
            taskTag = taskTag,
            scoreModeMultiplier = scoreModeMultiplier,
            helperTextureId = helperTextureId
        };
    }

    /// <summary>
    /// A negative diff means items were collected: remaining 3 with diff -5 clamps to 0 while
    /// collected grows by 5, so collected can exceed the original quantity. A positive diff raises
    /// remaining without touching collected.
    /// </summary>
    public void changeQuantity(int diff)
    {
        remaining += diff;
        if (remaining < 0) { remaining = 0; }

        if (diff < 0)
        {
            collected += -diff;
        }
    }

    public bool isFinished()
    {
        if (mode == Mode.CountDown)
        {
            return remaining == 0;
        }
        else
        {
            return false;
        }
    }

    public string getIconName()
    {
        return aimInfo.getIconName(taskTag);
    }

    public int getScore()
    {
        return collected * scoreModeMultiplier;
    }

    /// <summary>
    /// Packs type and tag into one key, e.g. type 4 with tag 2 gives 40002; keys stay distinct only
    /// while tags are below 10000.
    /// </summary>
    public int getTypeHash()
    {
        return taskType * 10000 + taskTag;
    }

    public override void fromJSON(JSONObject obj)
    {
        totalOriginal = obj.getInt("quantity");
        remaining = totalOriginal;

        string task = obj.getString("task");
        var aimInfo = FeatureManager.Instance.getTaskTypeByName(task);
        this.aimInfo = aimInfo;
        taskType = aimInfo.taskType;

        var tagName = obj.getString("taskTag");
        taskTag = 0;
        // A missing or unmapped tag name leaves the tag at 0, which getIconName treats as
        // untagged.
        if(tagName != null && FeatureManager.Instance.aimTaskTagMapping.hasValue(tagName))
        {
            taskTag = FeatureManager.Instance.aimTaskTagMapping.getValue(tagName);
        }

        scoreModeMultiplier = obj.getInt("scoreMultiplier");
        helperTextureId = obj.getString("textureId");
    }

    public enum Mode
    {
        CountDown,
        Score
    }
}
