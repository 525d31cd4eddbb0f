/*
 * Replaces a detonated cell with one entry picked at random from the configured replacement list.
 * Layer types go through the matching layers extension, special fruits go through the standard
 * combo extension, and spiral goes through its custom-fruit extension. In solver statistics mode a
 * fruit of type 0 is placed instead of any replacement. init must run before applyReplacement,
 * because it resolves core and standartCombinations.
 */
using System.Collections.Generic;
using UnityEngine;

public class Replacement_AlgorithmExtension : AlgorithmExtension
{
    private readonly int extensionId;
    private readonly List<ReplacementPair> replacements;

    public ShuffleMatch3Core core;
    public DefaultSwipeCombos standartCombinations;

    public Replacement_AlgorithmExtension(int extensionId, List<ReplacementPair> replacements)
    {
        this.extensionId = extensionId;
        this.replacements = replacements;
    }

    public override void init()
    {
        core = algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
        standartCombinations = algorithm.getExtension<DefaultSwipeCombos>(DefaultSwipeCombos.ID);
    }

    void addLayers(int extension_id, bool create_fruit, int layers, int delay, FigureDetonation info, Point point, Cell cell)
    {
        // Grate and Gum pass true, so a Nothing fruit is placed first and the layer sits over it;
        // Beton and Chocolate add the layer to the cell as it is.
        if (create_fruit)
        {
            addStandartFruit(StandartFruitType.Nothing, delay, info, point, cell);
        }

        Layers_AlgorithmExtension ext = algorithm.getExtension<Layers_AlgorithmExtension>(extension_id);
        // The sixth argument is the inverse of the layer's allowFruitBelow rule.
        ext.addLayerSinglePoint(delay, info, point, cell, layers, !ext.rules.allowFruitBelow, false);
    }

    void addStandartFruit(int fruit_type, int delay, FigureDetonation info, Point point, Cell cell)
    {
        standartCombinations.addRandomFruit(fruit_type, delay, info, point, cell);
    }

    void addCustomFruit(int extension_id, int delay, FigureDetonation info, Point point, Cell cell)
    {
        CustomFruit_AlgorithmExtension ext = algorithm.getExtension<CustomFruit_AlgorithmExtension>(extension_id);
        ext.addFruit(delay, info, point, cell);
    }

    void applyReplacementPoint(Replacement type, int layers, int delay, FigureDetonation info, Point point, Cell cell)
    {
        // Если статистика, то замену не применяем, а добавляем фрукт
        if (core.solver.isSolverStatisticsMode)
        {
            // Statistics runs skip the real replacement and place a plain fruit of type 0 at the
            // point.
            standartCombinations.addCustomFruit(new Fruit(algorithm.NextID, 0, 0, 0), delay, info, point, cell);
        }
        else
        {
            // A type not matched by any branch leaves the cell unchanged.
            if (type == Replacement.Beton)
            {
                addLayers(BetonFeature.AlgorithmExtensionId, false, layers, delay, info, point, cell);
            }
            else if (type == Replacement.Chocolate)
            {
                addLayers(ChocolateFeature.AlgorithmExtensionId, false, layers, delay, info, point, cell);
            }
            else if (type == Replacement.Grate)
            {
                addLayers(GrateFeature.AlgorithmExtensionId, true, layers, delay, info, point, cell);
            }
            else if (type == Replacement.Gum)
            {
                addLayers(GumFeature.AlgorithmExtensionId, true, layers, delay, info, point, cell);
            }
            else if (type == Replacement.Bomb)
            {
                addStandartFruit(StandartFruitType.Bomb, delay, info, point, cell);
            }
            else if (type == Replacement.StripedFruit)
            {
                addStandartFruit(StandartFruitType.Line, delay, info, point, cell);
            }
            else if (type == Replacement.SuperFruit)
            {
                addStandartFruit(StandartFruitType.Super, delay, info, point, cell);
            }
            else if (type == Replacement.Spiral)
            {
                addCustomFruit(SpiralFeature.FruitAlgrorithmExtensionId, delay, info, point, cell);
            }
        }
    }

    public void applyReplacement(int delay, FigureDetonation info, Point point, Cell cell)
    {
        // Each entry in the list has the same chance of being picked.
        var pair = URandom.getArrayRandomElement(replacements);

        int layers = pair.layers;
        // Random.Range with ints excludes the upper bound, so layers 3 yields 1, 2 or 3; values of
        // 0 or 1 are used as they are.
        if (layers > 1)
        {
            layers = Random.Range(1, layers + 1);
        }

        applyReplacementPoint(pair.type, layers, delay, info, point, cell);
    }

    public override int getId()
    {
        return extensionId;
    }
}
