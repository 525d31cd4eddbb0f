/// <summary>
/// Registers the rock layer, a top layer that blocks movement and detonation, forbids fruit below
/// and ignores neighbour detonations. All layer behaviour comes from StandartLayers with this
/// config. init publishes the assigned extension id in AlgorithmExtensionId so other code can look
/// the extension up; before init it stays 0.
/// </summary>
public class RockFeature : StandartLayers
{
    public const string FeatureName = "Rock";
    public const string LevelInfoField = "rock";
    public static int AlgorithmExtensionId = 0;

    public RockFeature() : base(getConfig())
    {

    }

    public override void init()
    {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    private static Config getConfig()
    {
        Config config = new Config();
        config.aimInfo = null;
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.drawOrder = 400;

        LayerInfo info = new LayerInfo();
        info.allowFruitBelow = false;
        info.blockDetonation = true;
        info.blockMovement = true;
        info.isTopLayer = true;
        info.allowNeigboorDetonation = false;
        info.solverScoreCreate = -0.1f;
        info.solverScoreRemove = 1.5f;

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
