/*
 * Turns tap layers into extra fruit sources. init builds one config per spawn code. For every cell
 * with a tap, it registers getFruit as the custom spawner for the point one step higher in y and
 * records which config that point uses. It then asks fallDown to mark the custom spawn cells.
 * During play, getFruit returns a new copy of a random template fruit with probability 0.2 and
 * null otherwise.
 */
using System.Collections.Generic;

public class TapLayer_AlgorithmExtension : Layers_AlgorithmExtension
{
    //Used to determine the possible fruits which can spawn during creation
    private readonly List<TapLayerConfig> configs = new List<TapLayerConfig>();
    /// <summary>
    /// Maps each spawn point to its config; the first tap registered for a point wins.
    /// </summary>
    private readonly Dictionary<Point, TapLayerConfig> points = new Dictionary<Point, TapLayerConfig>();

    public TapLayer_AlgorithmExtension(StandartLayers.Config config) : base(config)
    {
    }

    public override void init()
    {
        base.init();
        initConfigs();
        algorithm.table.forEach((cell, p) =>
        {
            if(cell != null && cell.activeLayers.ContainsKey(rules.layerId))
            {
                // The spawn point is the tap cell's y plus one, so a tap feeds the neighbouring
                // row, not its own cell.
                Point spawnPoint = new Point(p.x, p.y + 1);
                // The layer count doubles as the spawn code: count 3 selects configs[2], the green
                // config, and a count outside 1 to 10 is out of range for the list.
                int layerValue = cell.getLayer(rules.layerId);
                // A spawner already registered for the point, from this or another extension, is
                // kept.
                if(!algorithm.fallDownCustomFruitSpawns.ContainsKey(spawnPoint)) {
                    algorithm.fallDownCustomFruitSpawns.Add(spawnPoint, getFruit);
                }
                if(points.ContainsKey(spawnPoint) == false)
                {
                    points.Add(spawnPoint, configs[layerValue-1]);
                }
            }
        });

        // Runs after every spawner is registered, so fallDown sees the full set.
        core.fallDown.markCustomFruitSpawnsCells();
    }

    /// <summary>
    /// Order matters: config i corresponds to FruitSpawnType code i+1.
    /// </summary>
    private void initConfigs()
    {
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_BLUE, createListNormalFruits(StandartFruitColor.Blue)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_RED, createListNormalFruits(StandartFruitColor.Red)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_GREEN, createListNormalFruits(StandartFruitColor.Green)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_ORANGE, createListNormalFruits(StandartFruitColor.Orange)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_VIOLETT, createListNormalFruits(StandartFruitColor.Violet)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_YELLOW, createListNormalFruits(StandartFruitColor.Yellow)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_SPIRALL, createListFeatureFruits(SpiralFeature.FruitTypeId)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_MYSTERY, createListFeatureFruits(MysteryCellFeature.FruitTypeId)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_COLLECT1, createListFeatureFruits(Collect1Feature.FruitTypeId)));
        configs.Add(new TapLayerConfig(FruitSpawnType.SPAWN_COLLECT2, createListFeatureFruits(Collect2Feature.FruitTypeId)));
    }

    /// <summary>
    /// Builds plain-color templates: a horizontal line, a vertical line and a bomb in that color.
    /// Their id of 0 is replaced when getFruit copies them.
    /// </summary>
    private List<Fruit> createListNormalFruits(int color)
    {
        List<Fruit> fruits = new List<Fruit>();
        fruits.Add(new Fruit(0, color, StandartFruitType.Line, StandartFruitLineDirection.Horizontal));
        fruits.Add(new Fruit(0, color, StandartFruitType.Line, StandartFruitLineDirection.Vertical));
        fruits.Add(new Fruit(0, color, StandartFruitType.Bomb, 0));
        return fruits;
    }


    /// <summary>
    /// A feature fruit template uses the given id as its type, with color 0 and no direction.
    /// </summary>
    private List<Fruit> createListFeatureFruits(int algorithmExtensionId)
    {
        List<Fruit> fruits = new List<Fruit>();
        fruits.Add(new Fruit(0, 0, algorithmExtensionId, 0));
        return fruits;
    }

    /// <summary>
    /// Points without a config yield null. A random value of 0.15 is below 0.2 and produces a
    /// fruit, while 0.5 produces none. The copy gets a new id from algorithm.NextID and keeps the
    /// template's color, type and direction.
    /// </summary>
    private Fruit getFruit(Point p)
    {
        TapLayerConfig layerCfg;
        points.TryGetValue(p, out layerCfg);
        if(layerCfg != null)
        {
            var randomValue = UnityEngine.Random.value;
            if(TapLayerConfig.probability > randomValue && layerCfg.possibleFruits.Count > 0)
            {
                Fruit fruit = URandom.getArrayRandomElement(layerCfg.possibleFruits);
                return new Fruit(algorithm.NextID, fruit.color, fruit.type, fruit.lineDirection);
            }
        }
        return null;
    }
}
