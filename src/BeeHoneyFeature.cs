/*
 * Sets up a fruit that sits under one layer of honey. init creates a new fruit type and a new
 * colour id, registers the type as a colour fruit type, and builds one fruit template from them.
 * It then fills a layer config that ties the fruit to HoneyFeature's layer and extension ids and
 * hands that config to the base class. The two map overrides publish the type as "Bee" and the
 * colour as "BeeColor", so they return real ids only after init has run.
 */
using System.Collections.Generic;

public class BeeHoneyFeature : FruitLayerFeature
{
    public const string FeatureName = "BeeHoney";
    public const string LevelInfoField = "beeHoney";

    private int fruitColor = 0;

    public BeeHoneyFeature() { }

    //////////////
    // Override //
    //////////////

    public override Dictionary<string, int> getFruitTypeMap()
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        map.Add("Bee", fl_config.fruitConfig.fruitType);
        return map;
    }

    public override Dictionary<string, int> getColorsMap()
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        map.Add("BeeColor", fruitColor);
        return map;
    }

    ///////////////////
    // Feature Class //
    ///////////////////

    public override void init()
    {
        // create
        int fruitType = FruitType.getId();
        // Kept in a field because getColorsMap reads it later. Before init it is still 0.
        fruitColor = FruitColor.getId();

        Fruit.registerColorFruitType(fruitType);
        // The template carries the new colour and type. Its other constructor arguments are 0.
        Fruit fruit_template = new Fruit(0, fruitColor, fruitType, 0);

        FruitLayerFeature.FLConfig config = new FruitLayerFeature.FLConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitTemplate = fruit_template;

        // Config
        CustomFruit_Config fruitConfig = new CustomFruit_Config();
        fruitConfig.aim = null;
        fruitConfig.allowDetonation = true;
        fruitConfig.detonateAsNeigboor = false;
        fruitConfig.featureName = FeatureName;
        fruitConfig.fruitType = fruitType;
        fruitConfig.removeBottomLayers = false;
        config.fruitConfig = fruitConfig;

        // Layer
        config.maxLayers = 1;
        // HoneyFeature's static ids are read at this moment, so whatever values they hold now are
        // the ones stored. maxLayers 1 allows a single honey layer over the fruit.
        config.layerId = HoneyFeature.LayerId;
        config.layerExtensionId = HoneyFeature.AlgorithmExtensionId;
        config.layerFeatureId = "Honey";

        // Stores the config before base.init runs. getFruitTypeMap later reads the type back
        // through fl_config.fruitConfig.
        setConfig(config);
        
        base.init();
    }
}
