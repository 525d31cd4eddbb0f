/*
 * Handles a bottom layer that spreads: a cell touched by a detonation gets one layer when the
 * detonated figure already holds the layer, or when a special detonation reaches it from a cell
 * with the layer. init hooks the standard combos' before and after callbacks for super fruit, bomb
 * and line detonations. The before hooks store the current special type and center in the
 * DefaultFigureDetonation info; the after hooks clear them. A cell counts as a source only while
 * it holds the layer and neither it nor its state recorded before this detonation blocks
 * detonation or movement. Each cell that gets the layer also reports an aim collection when an aim
 * is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollOutAlgorithmExtension : Layers_AlgorithmExtension
{
    private readonly int layerId;
    private readonly int extensionIdForFigureDetonation;

    public RollOutAlgorithmExtension(StandartLayers.Config config) : base(config)
    {
        layerId = config.layerInfo.layerId;
        // Extension slot used to read the DefaultFigureDetonation data attached to each
        // FigureDetonation.
        extensionIdForFigureDetonation = FigureDetonation.getExtensionId();
    }

    public override void init()
    {
        base.init();

        // Every special kind registers the same after hook, so the stored type and center are
        // reset once that detonation finishes.
        standartCombinations.beforeSuperFruitDetonationCallback += beforeSuperFruitDetonation;
        standartCombinations.afterSuperFruitDetonationCallback += afterAnySpecialDetonation;
        standartCombinations.beforeSuperFruitReplaceCallback += beforeTurningCallback;

        standartCombinations.beforeBombDetonationCallback += beforeBombDetonation;
        standartCombinations.afterBombDetonationCallback += afterAnySpecialDetonation;
        standartCombinations.beforeErasingOtherInBombBomb += beforeErasingOtherInSpecialSpecial;

        standartCombinations.beforeLineDetonationCallback += beforeLineDetonation;
        standartCombinations.afterLineDetonationCallback += afterAnySpecialDetonation;
        standartCombinations.beforeErasingOtherInLineLine += beforeErasingOtherInSpecialSpecial;
        standartCombinations.beforeErasingOtherInLineBomb += beforeErasingOtherInSpecialSpecial;
    }

    private void beforeSuperFruitDetonation(Point point, FigureDetonation info, int delay)
    {
        var rollOutInfo = getRollOutInfo(info);
        rollOutCreatedBySpecial(rollOutInfo, point, delay, info);
        // The new type is stored after the check, so the center point itself is tested against
        // whatever special detonation was active before it.
        rollOutInfo.setNewTypeData(DefaultFigureDetonation.FigureDetonationType.SuperFruit, new PointPtr(point));
    }

    private void beforeTurningCallback(Point point, int delay, Point detonationCenter, FigureDetonation info)
    {
        // During super fruit replacement, a cell gets the layer only when the detonation center
        // holds it.
        if (isPointHasRollOutOnIt(detonationCenter, info))
        {
            rollOut(point, delay, info);
        }
    }

    private void beforeBombDetonation(Point point, FigureDetonation info, int delay)
    {
        var rollOutInfo = getRollOutInfo(info);
        rollOutCreatedBySpecial(rollOutInfo, point, delay, info);
        rollOutInfo.setNewTypeData(DefaultFigureDetonation.FigureDetonationType.Bomb, new PointPtr(point));
    }

    private void beforeLineDetonation(Point point, FigureDetonation info, int delay)
    {
        var rollOutInfo = getRollOutInfo(info);
        rollOutCreatedBySpecial(rollOutInfo, point, delay, info);
        rollOutInfo.setNewTypeData(DefaultFigureDetonation.FigureDetonationType.Line, new PointPtr(point));
    }

    private void beforeErasingOtherInSpecialSpecial(Point point, FigureDetonation info, int delay)
    {
        rollOutIfFigureIncludesRollOut(point, info, delay);
    }

    private void afterAnySpecialDetonation(Point point, FigureDetonation info, int ignoreArg)
    {
        var rollOutInfo = getRollOutInfo(info);
        // Reset so that later ordinary detonations are not treated as coming from a special fruit.
        rollOutInfo.resetTypeData();
    }

    private DefaultFigureDetonation getRollOutInfo(FigureDetonation info)
    {
        return info.getExtensionInfo<DefaultFigureDetonation>(extensionIdForFigureDetonation);
    }

    /// <summary>
    /// Always returns null; it adds layers as a side effect. Order: skip points that already have
    /// the layer, then spread from the figure, then spread from an active special detonation.
    /// </summary>
    private LayerDetonationResult addRollOutIfNecessary(int delay, FigureDetonation info, Point point, Cell cell, bool isNeighbour)
    {
        if (isPointHasRollOutOnIt(point, info))
        {
            return null;
        }

        if (rollOutIfFigureIncludesRollOut(point, info, delay))
        {
            return null;
        }

        var rollOutInfo = getRollOutInfo(info);

        rollOutCreatedBySpecial(rollOutInfo, point, delay, info);

        return null;
    }

    /// <summary>
    /// Stops at the first figure point holding the layer and gives the layer to the given point,
    /// not to the figure point.
    /// </summary>
    private bool rollOutIfFigureIncludesRollOut(Point point, FigureDetonation info, int delay)
    {
        var figures = info.figurePoints;
        foreach (var figurePoint in figures)
        {
            if (isPointHasRollOutOnIt(figurePoint, info))
            {
                rollOut(point, delay, info);

                return true;
            }
        }

        return false;
    }

    private void rollOutCreatedBySpecial(DefaultFigureDetonation rollOutInfo, Point point, int delay, FigureDetonation info)
    {
        // A null center means no special detonation is active, so nothing spreads.
        var isCreatedFromSpecialFruit = rollOutInfo.specialFruitDetonationCenter != null;
        if (!isCreatedFromSpecialFruit)
        {
            return;
        }

        var detonationCenter = (Point)rollOutInfo.specialFruitDetonationCenter;

        // A line spreads only when some cell between the point and the center holds the layer; a
        // bomb or super fruit spreads only when its center holds it.
        if (rollOutInfo.type == DefaultFigureDetonation.FigureDetonationType.Line)
        {
            var isAffectedByLine = isAfterRolledOutOnTheLineWay(point, detonationCenter, info);
            if (isAffectedByLine)
            {
                rollOut(point, delay, info);
            }
        }
        else if (rollOutInfo.type == DefaultFigureDetonation.FigureDetonationType.Bomb
            || rollOutInfo.type == DefaultFigureDetonation.FigureDetonationType.SuperFruit)
        {
            var isHavingRollOutOnIt = isPointHasRollOutOnIt(detonationCenter, info);
            if (isHavingRollOutOnIt)
            {
                rollOut(point, delay, info);
            }
        }
    }

    private bool isAfterRolledOutOnTheLineWay(Point pointToCheck, Point detonationCenterPoint, FigureDetonation info)
    {
        PointPtr foundPoint = new PointPtr(pointToCheck);

        // Walks from the point toward the center, both ends included. For example, center (3,5)
        // and point (3,8) check (3,8), (3,7), (3,6) and (3,5). A point sharing neither row nor
        // column with the center gives false.
        if (pointToCheck.x == detonationCenterPoint.x)
        {
            if (pointToCheck.y > detonationCenterPoint.y)
            {
                while (foundPoint.y >= detonationCenterPoint.y)
                {
                    if (isPointHasRollOutOnIt((Point)foundPoint, info))
                    {
                        return true;
                    }

                    foundPoint.y--;
                }
            }
            else if (pointToCheck.y < detonationCenterPoint.y)
            {
                while (foundPoint.y <= detonationCenterPoint.y)
                {
                    if (isPointHasRollOutOnIt((Point)foundPoint, info))
                    {
                        return true;
                    }

                    foundPoint.y++;
                }
            }
            else
            {
                if (isPointHasRollOutOnIt(pointToCheck, info))
                {
                    return true;
                }
            }
        }
        else if (pointToCheck.y == detonationCenterPoint.y)
        {
            if (pointToCheck.x > detonationCenterPoint.x)
            {
                while (foundPoint.x >= detonationCenterPoint.x)
                {
                    if (isPointHasRollOutOnIt((Point)foundPoint, info))
                    {
                        return true;
                    }

                    foundPoint.x--;
                }
            }
            else if (pointToCheck.x < detonationCenterPoint.x)
            {
                while (foundPoint.x <= detonationCenterPoint.x)
                {
                    if (isPointHasRollOutOnIt((Point)foundPoint, info))
                    {
                        return true;
                    }

                    foundPoint.x++;
                }
            }
            else
            {
                if (isPointHasRollOutOnIt(pointToCheck, info))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool isPointHasRollOutOnIt(Point point, FigureDetonation info)
    {
        // A point whose state before this detonation blocked detonation or movement is treated as
        // having no layer, so a cell opened by this detonation does not act as a source.
        if (rollOutWasOpenedByTheCurrentDetonation(point, info))
        {
            return false;
        }

        var cell = core.algorithm.table.getCell(point);
        if (cell != null)
        {
            return isRollOutInTheCell(cell);
        }

        return false;
    }

    private bool rollOutWasOpenedByTheCurrentDetonation(Point point, FigureDetonation info)
    {
        var opendedLayers = info.detonatedTopLayersBeforeDetonation;
        if (!opendedLayers.ContainsKey(point))
        {
            return false;
        }

        var openedCell = opendedLayers[point];
        var isOpenedInThisMovement = openedCell.blockDetonation || openedCell.blockMovement;

        return isOpenedInThisMovement;
    }

    private bool isRollOutInTheCell(Cell cell)
    {
        var isLayerInTheCell = cell.activeLayers.ContainsKey(layerId);
        // The live cell must also not block detonation or movement for the layer to count.
        var isNotOpenedByTheCurrentDetonation = !cell.blockDetonation && !cell.blockMovement;

        return isLayerInTheCell && isNotOpenedByTheCurrentDetonation;
    }

    private void rollOut(Point point, int delay, FigureDetonation info)
    {
        // Prevents adding a second layer to a cell that already counts as having one.
        if (isPointHasRollOutOnIt(point, info))
        {
            return;
        }

        var cell = core.algorithm.table.getCell(point);
        // Adds exactly one layer; aim reporting follows only when the base class has an aim.
        addLayerSinglePoint(delay, info, point, cell, 1, false, true);
        if (aim != null)
        {
            core.aims.onAimIsCollected(delay, info, point, aim.taskType);
        }
    }

    public override List<AnimationExtension> getAnimationExtensions()
    {
        var extensions = base.getAnimationExtensions();

        return extensions;
    }

    public override List<LayerDetonationCalculator> getBottomLayersCalculator()
    {
        // The base may return null, so the list starts empty in that case before the spreading
        // calculator is appended.
        var extensions = base.getBottomLayersCalculator() ?? new List<LayerDetonationCalculator>();
        extensions.AddRange(new List<LayerDetonationCalculator>()
        {
            addRollOutIfNecessary
        });

        return extensions;
    }
}
