/*
 * Adds a collectable fruit tied to the task type named "Collect1". init creates a new fruit type,
 * gives the base a plain template of that type, and keeps a CustomFruit_Config that allows direct
 * and neighbour detonation. getAlgorithmExtensions adds a CustomFruit_AlgorithmExtension built
 * from that config, but only for levels that carry this feature's info. After init, the type id is
 * also published in the static FruitTypeId.
 */
using System.Collections.Generic;

public class Collect1Feature : AutoCreateFruitsFeature
{
   public static int FruitTypeId = 0;

    public const string FeatureName = "Collect1";
    public const string LevelInfoField = "collect1";
    
    private CustomFruit_Config fruitConfig;

    public Collect1Feature() { }

    ///////////////////
    // Feature Class //
    ///////////////////
    public override Dictionary<string, int> getFruitTypeMap()
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        // fruitConfig is created in init, so calling this before init throws a
        // NullReferenceException.
        map.Add(FeatureName, fruitConfig.fruitType);
        return map;
    }

    public override void init()
    {
        int fruitType = FruitType.getId();

        Fruit prototype = new Fruit(0, 0, fruitType, 0);

        AutoCreateFruitsFeature.Config config = new AutoCreateFruitsFeature.Config();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitTemplate = prototype;

        fruitConfig = new CustomFruit_Config();
        fruitConfig.aim = FeatureManager.Instance.getTaskTypeByName(FeatureName);
        fruitConfig.allowDetonation = true;
        fruitConfig.detonateAsNeigboor = true;
        fruitConfig.featureName = FeatureName;
        fruitConfig.fruitType = fruitType;

        setConfig(config);

        base.init();
        
        // Set after base.init, so FruitTypeId reads 0 until init has finished.
        FruitTypeId = fruitConfig.fruitType;
    }
    
    public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
    {
        List<AlgorithmExtension> exts = base.getAlgorithmExtensions(level);
        
        if (level.hasExtensionInfo(config.levelInfoId))
        {
            // The base may return null, so a list is created before the extension is added.
            if (exts == null)
            {
                exts = new List<AlgorithmExtension>();
            }
            exts.Add(new CustomFruit_AlgorithmExtension(this.fruitConfig));
        }

        return exts;
    }
}
