/*
 * Tracks the goals of a level. fromJSON reads aimParts, and start builds the runtime queues.
 * During play, parts move from pendingAims into a fixed number of slots and are mirrored in
 * activeAims. In multitask mode, progress is one shared score capped at totalScore and maxActive
 * is 1; otherwise each part counts down its own remaining quantity. The runtime lists are not
 * serialized and are created only by start or clone, so start must run before the slot and count
 * methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AimList : JSONSupport
{
    /// <summary>
    /// The runtime lists are NonSerialized, so they exist only after start or clone has run.
    /// </summary>
    [NonSerialized]
    public List<AimPart> activeAims;
    [NonSerialized]
    public List<AimPart> pendingAims;
    [NonSerialized]
    public List<AimPart> slots;
    public List<AimPart> aimParts;
    public bool multitask;
    public string helperTextureId;
    public int totalScore;
    public int scoreCollected;
    public int maxActive;

    public AimList()
    {
    }

    /// <summary>
    /// Deep-copies the parts first, then rebuilds each runtime list by partId, so the copy's lists
    /// reference the copied parts rather than the originals.
    /// </summary>
    public AimList clone()
    {
        AimList target = new AimList();
        target.aimParts = cloneList(aimParts);

        target.activeAims = createList(target.aimParts, activeAims);
        target.slots = createList(target.aimParts, slots);
        target.pendingAims = createList(target.aimParts, pendingAims);

        target.multitask = multitask;
        target.helperTextureId = helperTextureId;
        target.totalScore = totalScore;
        target.maxActive = maxActive;
        target.scoreCollected = scoreCollected;
        return target;
    }

    /// <summary>
    /// Maps each entry to the part at index partId in all_parts, which relies on partId matching
    /// the index as fromJSON sets it. Null entries are kept, so empty slots keep their positions. A
    /// null original gives null.
    /// </summary>
    private List<AimPart> createList(List<AimPart> all_parts, List<AimPart> original)
    {
        if (original == null)
        {
            return null;
        }

        List<AimPart> copy = new List<AimPart>();
        copy.Capacity = original.Capacity;
        foreach (var item in original)
        {
            if (item == null)
            {
                copy.Add(null);
            }
            else
            {
                copy.Add(all_parts[item.partId]);
            }
        }
        return copy;
    }

    /// <summary>
    /// Counts parts shown in slots plus those still queued; a finished part still counts until
    /// removeFromSlot drops it from activeAims.
    /// </summary>
    public int getAimsLeft()
    {
        return activeAims.Count + pendingAims.Count;
    }

    public AimPart getNextAimPart()
    {
        if (activeAims.Count > 0)
        {
            return activeAims[0];
        }
        else
        {
            return null;
        }
    }

    public int getScore()
    {
        return scoreCollected;
    }

    /// <summary>
    /// Multitask compares the shared score to totalScore. Otherwise the level ends only when both
    /// lists are empty, so finished parts must first be taken out of their slots.
    /// </summary>
    public bool isFinished()
    {
        if(multitask)
        {
            return getScore() >= totalScore;
        }
        else 
        {
            return activeAims.Count == 0 && pendingAims.Count == 0;
        }
    }

    /// <summary>
    /// Every part gets the same mode and its list index as partId, which createList and
    /// changeQuantity later use for lookup.
    /// </summary>
    public override void fromJSON(JSONObject obj)
    {
        this.multitask = obj.getBool("multitask");
        aimParts = JSONArray.read<AimPart>(obj.getArray("list"));
        AimPart.Mode mode = AimPart.Mode.CountDown;
        
        if(multitask) {
            helperTextureId = obj.getString("textureId");
            totalScore = obj.getInt("totalScore");
            maxActive = 1; // force it to 1
            mode = AimPart.Mode.Score;
        } else {
            maxActive = obj.getInt("maxActive");
            mode = AimPart.Mode.CountDown;
        }

        for (int i = 0; i < aimParts.Count; i++)
        {
            AimPart item = aimParts[i];
            item.mode = mode;
            item.partId = i;
        }
    }

    private static List<AimPart> cloneList(List<AimPart> source)
    {
        if (source == null) { return null; }
        var result = new List<AimPart>();
        result.Capacity = source.Count;
        foreach (var item in source)
        {
            result.Add(item.clone());
        }
        return result;
    }

    /// <summary>
    /// Builds a standalone part summarizing the shared score, e.g. totalScore 500 with 320
    /// collected gives remaining 180, collected 320 and totalOriginal 500.
    /// </summary>
    public AimPart createBossAimsInfo()
    {
        AimPart bossAim = new AimPart();
        bossAim.aimInfo = FeatureManager.Instance.bossTasksAimInfo;
        int score = getScore();
        bossAim.remaining = totalScore - score;
        bossAim.totalOriginal = totalScore;
        bossAim.collected = score;
        return bossAim;
    }

    /// <summary>
    /// In multitask mode part_id is ignored and diff is added to the shared score, capped at
    /// totalScore: score 480 plus 40 with total 500 becomes 500. Otherwise the part at index
    /// part_id applies the change itself.
    /// </summary>
    public void changeQuantity(int part_id, int diff)
    {
        if (multitask) {
            scoreCollected += diff;
            if(scoreCollected > totalScore) {
                scoreCollected = totalScore;
            }
        } else {
            AimPart aim = aimParts[part_id];
            aim.changeQuantity(diff);
        }
    }

    /// <summary>
    /// Returns indices of slots whose part has reached its goal; empty slots are skipped.
    /// </summary>
    public List<int> getFinishedSlotsIds()
    {
        List<int> result = new List<int>();
        for (int i = 0; i < slots.Count; i++)
        {
            var item = slots[i];
            if (item != null && item.isFinished())
            {
                result.Add(i);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns indices of null slots, which assignNextPartIntoSlot can fill.
    /// </summary>
    public List<int> getEmptySlotsIds()
    {
        List<int> result = new List<int>();
        for (int i = 0; i < slots.Count; i++)
        {
            var item = slots[i];
            if (item == null)
            {
                result.Add(i);
            }
        }
        return result;
    }

    /// <summary>
    /// Empties the slot and drops its part from activeAims; the part does not go back to
    /// pendingAims.
    /// </summary>
    public void removeFromSlot(int slot_id)
    {
        AimPart item = slots[slot_id];
        slots[slot_id] = null;
        activeAims.Remove(item);
    }

    /// <summary>
    /// Moves the head of the queue into the slot and into activeAims and records the slot on the
    /// part. When nothing is pending, it returns null and leaves the slot unchanged.
    /// </summary>
    public AimPart assignNextPartIntoSlot(int slot_id)
    {
        if (pendingAims.Count > 0)
        {
            AimPart part = pendingAims[0];
            pendingAims.RemoveAt(0);
            activeAims.Add(part);
            part.slotId = slot_id;
            slots[slot_id] = part;
            return part;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Resets play state: every part becomes pending, none is active, and maxActive null slots are
    /// created, which is one slot in multitask mode.
    /// </summary>
    public void start()
    {
        activeAims = new List<AimPart>();
        pendingAims = new List<AimPart>(aimParts);
        slots = new List<AimPart>();
        for (int i = 0; i < maxActive; i++)
        {
            slots.Add(null);
        }
    }
}
