/// <summary>
/// Configures the shared move-down feature as MoveDown1. It detonates on MoveDownLayerFeature's
/// layer and uses the task type with its own name. setConfig stores this before base.init runs.
/// </summary>
public class MoveDown1Feature : MoveDownFeature
{
    public const string FeatureName = "MoveDown1";
    public const string LevelInfoField = "moveDown1";
    public const string FruitTypeName = "MoveDown1";

    public MoveDown1Feature() { }

    //////////////
    /// Feature //
    //////////////
    public override void init()
    {
        MoveDownFeature.Config config = new MoveDownFeature.Config();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.detonateOnLayerId = MoveDownLayerFeature.LayerId;
        config.fruitTypeName = FruitTypeName;
        // This lookup needs FeatureManager.Instance to exist when init runs.
        config.aim = FeatureManager.Instance.getTaskTypeByName(FeatureName);

        setConfig(config);

        base.init();
    }
    
}
