/// <summary>
/// Configures a top layer that blocks both movement and detonation, allows no fruit below it, and
/// can still be removed by a neighbouring detonation. Removing it shows a detonation effect, takes
/// 150 * 2 = 300 and scores 50. The config has to come from a static method because it is passed to
/// the base constructor before the instance exists. init publishes the extension id that the base
/// assigned into the static AlgorithmExtensionId, which reads 0 until init has run.
/// </summary>
public class BetonFeature : StandartLayers
{
    public static int AlgorithmExtensionId = 0;
    
    public const string FeatureName = "Beton";
    public const string LevelInfoField = "beton";

    public BetonFeature() : base(getConfig()) { }

    ///////////////////
    /// Feature Class //
    ///////////////////

    public override void init()
    {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }
    
    /// Static 
    private static StandartLayers.Config getConfig()
    {
        StandartLayers.Config config = new StandartLayers.Config();
        config.aimInfo          = null;
        config.featureName      = FeatureName;
        config.levelInfoField   = LevelInfoField;
        config.drawOrder        = 400; // covers everything, tasks and spreading

        LayerInfo linfo = new LayerInfo();
        linfo.allowFruitBelow = false;
        linfo.blockDetonation = true;
        linfo.blockMovement = true;
        linfo.isTopLayer = true;
        linfo.allowNeigboorDetonation = true;

        linfo.solverScoreCreate = -0.05f; // minus = bad
        linfo.solverScoreRemove = +0.4f;

        Layers_DetonationInfo dInfo = new Layers_DetonationInfo();
        dInfo.showDetonationEffect = true;
        dInfo.showNewImmediate = false;

        config.removeTemplate = dInfo;
        config.removeDuration = 150 * 2;
        config.removeScore    = 50;

        config.layerInfo = linfo;
        
        return config;
    }

}
