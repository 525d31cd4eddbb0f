/*
 * Models one board cell plus a static registry of layer kinds. Features register a LayerInfo to
 * get an id. Cells store layer counts by id in activeLayers and multi-layer objects in
 * activeMultiLayers. Every layer change recomputes the cell's movement, detonation and fruit flags
 * from the rules of all present layers, so direct edits to those flags are overwritten by the next
 * change. Static predicates combine these flags, showable and the fruit to answer board queries
 * such as swiping, falling and fruit placement.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Holds the per-kind rules that Cell.updateCellConstrains reads; layerId is filled in by
/// Cell.registerLayer.
/// </summary>
public class LayerInfo
{
    public bool allowFruitBelow = true;
    public bool blockMovement = false;
    public bool blockDetonation = false;
    public bool allowNeigboorDetonation = false;
    public bool isTopLayer = false;
    public bool isBottomLayer = false;
    public float solverScoreCreate = 0;
    public float solverScoreRemove = 0;

    public int layerId;
    public bool isMultiLayer = false;
    public bool isMultiLayerTreatedAsSingle = false;
    public bool shouldPropagateDetonation = false;
}

[Serializable]
public class Cell
{
    /// <summary>
    /// Ids start at 1 and grow with each registration. The registry is static, so the ids depend on
    /// registration order.
    /// </summary>
    private static int NextLayerId = 1;
    private static readonly Dictionary<int, LayerInfo> layerRules = new Dictionary<int, LayerInfo>();

    public bool blockMovement = false;
    public bool blockDetonation = false;
    public bool hasTopLayers = false;
    public bool hasBottomLayers = false;
    public bool allowFruitBelow = true;
    public bool emptyStart = false;
    public bool fruitSpawn = false;
    public bool _smoothly_appearing;

    public Fruit fruit;
    public Dictionary<int, int> activeLayers = new Dictionary<int, int>();
    public Dictionary<int, MultiLayer> activeMultiLayers = new Dictionary<int, MultiLayer>();

    public bool showable = false;

    public Cell()
    {
    }

    /// <summary>
    /// Each call takes a fresh id, even for a LayerInfo object already registered, and overwrites
    /// its layerId.
    /// </summary>
    public static int registerLayer(LayerInfo layer)
    {
        int layerId = NextLayerId;
        NextLayerId += 1;
        layer.layerId = layerId;
        layerRules[layerId] = layer;
        return layerId;
    }

    /// <summary>
    /// Returns null for unregistered ids.
    /// </summary>
    public static LayerInfo getLayerInfo(int layerId)
    {
        LayerInfo info = null;
        layerRules.TryGetValue(layerId, out info);
        return info;
    }

    /// <summary>
    /// Copies the derived flags and layer state; both layer dictionaries become new instances and
    /// the fruit is cloned. emptyStart and _smoothly_appearing are not copied, and a null fruit
    /// leaves the target's fruit as it is.
    /// </summary>
    public void copyTo(Cell target)
    {
        target.blockMovement = blockMovement;
        target.blockDetonation = blockDetonation;
        target.allowFruitBelow = allowFruitBelow;
        target.hasTopLayers = hasTopLayers;
        target.hasBottomLayers = hasBottomLayers;
        target.activeLayers = new Dictionary<int, int>(activeLayers);
        target.activeMultiLayers = MultiLayer.cloneDictionary(activeMultiLayers);
        target.fruitSpawn = fruitSpawn;
        target.showable = showable;
        if (fruit != null)
        {
            target.fruit = fruit.clone();
        }
    }

    /// <summary>
    /// Recomputes the flags from scratch. A hidden cell blocks everything; otherwise the defaults
    /// are permissive, and each present layer can only tighten them or set the top and bottom
    /// markers. An id missing from layerRules throws in the dictionary lookup.
    /// </summary>
    public void updateCellConstrains()
    {
        hasTopLayers = false;
        hasBottomLayers = false;
        if (!showable)
        {
            blockMovement = true;
            blockDetonation = true;
            allowFruitBelow = false;
            return;
        }

        blockMovement = false;
        blockDetonation = false;
        allowFruitBelow = true;

        if (activeLayers.Count > 0)
        {
            foreach (var layerId in activeLayers.Keys)
            {
                applyLayerConstraint(layerRules[layerId]);
            }
        }

        if (activeMultiLayers.Count > 0)
        {
            foreach (var layerId in activeMultiLayers.Keys)
            {
                applyLayerConstraint(layerRules[layerId]);
            }
        }
    }

    /// <summary>
    /// Only tightens: a layer can set a block flag but never clear one that another layer set.
    /// </summary>
    private void applyLayerConstraint(LayerInfo info)
    {
        if (info.blockMovement) { blockMovement = true; }
        if (info.blockDetonation) { blockDetonation = true; }
        if (!info.allowFruitBelow) { allowFruitBelow = false; }
        if (info.isTopLayer) { hasTopLayers = true; }
        if (info.isBottomLayer) { hasBottomLayers = true; }
    }

    public static Boolean canSwipeCell(Cell cell)
    {
        return cell != null && cell.fruit != null && cell.blockMovement == false;
    }

    public static Boolean canDetonateCell(Cell cell)
    {
        return cell != null && cell.showable;
    }

    /// <summary>
    /// Adds diff to the count for id. Below zero, it warns and clamps to 0, and a count of 0
    /// removes the key so activeLayers holds only present layers. E.g. count 2 with diff -3 logs a
    /// warning and removes the layer. Flags are refreshed on every call.
    /// </summary>
    private int updateLayer(int id, int diff)
    {
        int value = 0;
        bool hasValue = false;
        if (activeLayers.ContainsKey(id))
        {
            hasValue = true;
            value = activeLayers[id];
        }

        value += diff;
        if (value < 0)
        {
            Debug.LogWarning("Subtracting layer which does not exists: " + id);
            value = 0;
        }

        if (value == 0)
        {
            if (hasValue)
            {
                activeLayers.Remove(id);
            }
        }
        else
        {
            activeLayers[id] = value;
        }

        updateCellConstrains();
        return value;
    }

    public int getLayer(int id)
    {
        if (activeLayers.ContainsKey(id))
        {
            return activeLayers[id];
        }
        return 0;
    }

    public MultiLayer getMultiLayer(int id)
    {
        if (activeMultiLayers.ContainsKey(id))
        {
            return activeMultiLayers[id];
        }
        return null;
    }

    public void removeLayer(int id)
    {
        updateLayer(id, -1);
    }

    public void destroyMultiLayer(int id)
    {
        if (activeMultiLayers.ContainsKey(id))
        {
            activeMultiLayers.Remove(id);
            updateCellConstrains();
        }
    }

    public void setMultiLayer(int id, MultiLayer layer)
    {
        activeMultiLayers[id] = layer;
        updateCellConstrains();
    }

    public void removeLayerQuantity(int id, int quantity)
    {
        updateLayer(id, -quantity);
    }

    public void addLayer(int id)
    {
        updateLayer(id, 1);
    }

    public void addLayerQuantity(int id, int quantity)
    {
        updateLayer(id, quantity);
    }

    public static bool canPlaceStartFruit(Cell cell)
    {
        return canPlaceStartFruitWithBlockingLayer(cell) && cell.fruit == null;
    }

    public static bool canPlacePredefinedFruit(Cell cell)
    {
        return canPlaceStartFruitWithBlockingLayer(cell);
    }

    /// <summary>
    /// Start fruit needs a visible cell that is not marked emptyStart and whose layers permit fruit
    /// below. canPlaceStartFruit also requires the cell to be empty, while canPlacePredefinedFruit
    /// does not check the fruit.
    /// </summary>
    private static bool canPlaceStartFruitWithBlockingLayer(Cell cell)
    {
        if (cell == null || !cell.showable) { return false; }
        return cell.allowFruitBelow && !cell.emptyStart;
    }

    /// <summary>
    /// Requires a visible fruit not covered by a detonation-blocking layer, so getCellColor returns
    /// -1 for covered fruit.
    /// </summary>
    public static bool hasFruit(Cell cell)
    {
        return cell != null && cell.showable && cell.fruit != null && !cell.blockDetonation;
    }

    public static int getCellColor(Cell cell)
    {
        if (hasFruit(cell))
        {
            return Fruit.getColor(cell.fruit);
        }
        return -1;
    }

    public static bool isDelayedDetonation(Cell cell)
    {
        return hasFruit(cell) && cell.fruit.delayedDetonation != DelayType.NONE;
    }

    /// <summary>
    /// Spawn cells always count as a source for falling; any other cell needs a movable fruit.
    /// </summary>
    public static bool canFallDown(Cell cell)
    {
        if (cell != null && cell.fruitSpawn)
        {
            return true;
        }
        return Cell.canSwipeCell(cell);
    }

    public static bool canFallInto(Cell cell)
    {
        return cell != null && cell.fruit == null && cell.blockMovement == false;
    }

    /// <summary>
    /// Null and spawn cells never block falling, while hidden or movement-blocked cells do.
    /// </summary>
    public static bool isBlockingFalling(Cell cell)
    {
        if (cell == null) { return false; }
        if (cell.fruitSpawn) { return false; }
        if (!cell.showable || cell.blockMovement) { return true; }
        return false;
    }
}
