/*
 * Defines the roll-out bottom layer for the StandartLayers framework. Its config allows fruit
 * below and neighbour detonation, shows no detonation effect, gives zero score, and creates
 * RollOutAlgorithmExtension as its algorithm. After base init it copies the assigned layer id, aim
 * task type and extension id into static fields for other code.
 */
using UnityEngine;

public class RollOutFeature : StandartLayers
{
    /// <summary>
    /// Used as the layer's drawOrder.
    /// </summary>
    public static readonly int ZIndex = 200;
    private const string FEATURE_NAME = "RollOut";
    private const string LEVEL_INFO_FIELD = "rollOut";
    public const string FeatureName = "RollOut";

    public static int LAYER_ID;
    public static int AIM_TASK_TYPE;
    public static int AlgorithmExtensionId;

    public RollOutFeature() : base(getConfig())
    {
    }

    /// <summary>
    /// Static because the result is passed to the base constructor; it reads
    /// FeatureManager.Instance, which must exist when this feature is constructed.
    /// </summary>
    static Config getConfig()
    {
        LayerInfo layer_info = new LayerInfo()
        {
            allowFruitBelow = true,
            isTopLayer = false,
            isBottomLayer = true,
            allowNeigboorDetonation = true
        };

        Layers_DetonationInfo standart_remove = new Layers_DetonationInfo()
        {
            showDetonationEffect = false,
            showNewImmediate = true
        };

        Config conf = new Config()
        {
            aimInfo = FeatureManager.Instance.getTaskTypeByName(FeatureName),
            featureName = FEATURE_NAME,
            levelInfoField = LEVEL_INFO_FIELD,
            drawOrder = RollOutFeature.ZIndex,
            removeTemplate = standart_remove,
            removeScore = 0,
            layerInfo = layer_info,
            algorithmCreator = customCreate,
            noDetonation = true,
            layerScale = 1f,
        };

        return conf;
    }

    public override void init()
    {
        base.init();
        // These statics are overwritten on each init and hold valid ids only after init has run.
        LAYER_ID = config.layerInfo.layerId;
        AIM_TASK_TYPE = config.aimInfo.taskType;
        AlgorithmExtensionId = config.extensionId;
    }

    static AlgorithmExtension customCreate(Config config)
    {
        return new RollOutAlgorithmExtension(config);
    }
}
