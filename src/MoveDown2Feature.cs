/// <summary>
/// Configures the shared move-down feature as MoveDown2. It detonates on MoveDownLayerFeature's
/// layer and uses the task type with its own name. setConfig stores this config before base.init
/// runs.
/// </summary>
public class MoveDown2Feature : MoveDownFeature
{
    public const string FeatureName = "MoveDown2";
    public const string LevelInfoField = "moveDown2";
    public const string FruitTypeName = "MoveDown2";
    
    public MoveDown2Feature() { }

    public override void init()
    {
        MoveDownFeature.Config config = new MoveDownFeature.Config();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.detonateOnLayerId = MoveDownLayerFeature.LayerId;
        config.fruitTypeName = FruitTypeName;
        config.aim = FeatureManager.Instance.getTaskTypeByName(FeatureName);

        setConfig(config);

        base.init();
    }
    
}
