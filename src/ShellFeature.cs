/// <summary>
/// Registers the shell layer, a top layer that blocks movement and detonation, forbids fruit below
/// and can be removed by neighbour detonations. Unlike rock, it is a level goal: its AimInfo is
/// looked up by the feature name inside getConfig. That means FeatureManager must already know this
/// task type when the constructor runs.
/// </summary>
public class ShellFeature : StandartLayers
{
    public const string FeatureName = "Shell";
    public const string LevelInfoField = "shell";

    public ShellFeature() : base(getConfig())
    {

    }


    private static Config getConfig()
    {
        Config config = new Config();
        config.aimInfo = FeatureManager.Instance.getTaskTypeByName(FeatureName);
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.drawOrder = 400;

        LayerInfo info = new LayerInfo();
        info.allowFruitBelow = false;
        info.blockDetonation = true;
        info.blockMovement = true;
        info.isTopLayer = true;
        info.isBottomLayer = false;
        info.allowNeigboorDetonation = true;
        info.solverScoreCreate = 0;
        info.solverScoreRemove = 1.2f;

        Layers_DetonationInfo detonation = new Layers_DetonationInfo();
        detonation.showDetonationEffect = true;
        detonation.showNewImmediate = false;

        config.removeTemplate = detonation;
        config.removeDuration = 300;
        config.removeScore = 50;
        config.layerInfo = info;

        return config;
    }
}
