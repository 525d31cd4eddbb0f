/*
 * Defines three fruit-creator layer features built from the same layout. They differ only in
 * feature name, level field, the number of fruits created and the fruit colour. Each builds a
 * CreatorConfig in a static getConfig, which feeds the FruitCreatorFeature base constructor. Each
 * init copies its assigned extension id into its own static field once base.init has run. All
 * three layers sit on top, block movement and detonation, forbid fruit below and have noDetonation
 * set, and their removal scores 0.
 */
using UnityEngine;

public class FruitCreator2Feature : FruitCreatorFeature {
    public const string FeatureName = "FruitCreator2";
    public const string LevelInfoField = "fruitCreator2";

    /// <summary>
    /// The field is static per class, so each of the three creators keeps its own id; it is 0 until
    /// init runs.
    /// </summary>
    public static int AlgorithmExtensionId = 0;

    public FruitCreator2Feature() : base(getConfig()) { }

    public override void init() {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    static private FruitCreatorFeature.CreatorConfig getConfig() {
        var c = new FruitCreatorFeature.CreatorConfig();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 400;

        var layer = new LayerInfo();
        layer.allowFruitBelow = false;
        layer.blockDetonation = true;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.allowNeigboorDetonation = false;

        // The solver weight goes to creation (1.5) rather than removal (0.0), which is the reverse
        // of the removable layers in this document.
        layer.solverScoreCreate = 1.5f;
        layer.solverScoreRemove = 0.0f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        // showNewImmediate is false here, unlike FindUnderLayer, which sets it to true.
        c.removeTemplate.showNewImmediate = false;
        c.removeDuration = 250;
        c.removeScore = 0;

        c.layerInfo = layer;

        // The four creator settings follow. This variant makes 3 fruits from a yellow template,
        // against 4 red in FruitCreator5 and 3 blue in FruitCreator6.
        c.noDetonation = true;
        c.stepsBeforeCreation = 3;
        c.createFruits = 3;
        // The template arguments (0, colour, 1) are the same in all three variants apart from the
        // colour.
        c.fruitTemplate = new Fruit(0, StandartFruitColor.Yellow, 1);

        return c;
    }

}


/// <summary>
/// Identical to FruitCreator2Feature apart from the name, the level field, createFruits set to 4
/// and a red template.
/// </summary>
public class FruitCreator5Feature : FruitCreatorFeature {
    public const string FeatureName = "FruitCreator5";
    public const string LevelInfoField = "fruitCreator5";

    /// <summary>
    /// This is a separate static from FruitCreator2Feature.AlgorithmExtensionId, so the two
    /// registrations never overwrite each other.
    /// </summary>
    public static int AlgorithmExtensionId = 0;

    public FruitCreator5Feature() : base(getConfig()) { }

    public override void init() {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    static private FruitCreatorFeature.CreatorConfig getConfig() {
        var c = new FruitCreatorFeature.CreatorConfig();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 400;

        var layer = new LayerInfo();
        layer.allowFruitBelow = false;
        layer.blockDetonation = true;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.allowNeigboorDetonation = false;

        layer.solverScoreCreate = 1.5f;
        layer.solverScoreRemove = 0.0f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        c.removeTemplate.showNewImmediate = false;
        c.removeDuration = 250;
        c.removeScore = 0;

        c.layerInfo = layer;

        c.noDetonation = true;
        c.stepsBeforeCreation = 3;
        // This is the only creator here that makes four fruits rather than three.
        c.createFruits = 4;
        c.fruitTemplate = new Fruit(0, StandartFruitColor.Red, 1);

        return c;
    }

}


/// <summary>
/// Identical to FruitCreator2Feature apart from the name, the level field and a blue template; it
/// keeps createFruits at 3.
/// </summary>
public class FruitCreator6Feature : FruitCreatorFeature {
    public const string FeatureName = "FruitCreator6";
    public const string LevelInfoField = "fruitCreator6";

    public static int AlgorithmExtensionId = 0;

    public FruitCreator6Feature() : base(getConfig()) { }

    public override void init() {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    static private FruitCreatorFeature.CreatorConfig getConfig() {
        var c = new FruitCreatorFeature.CreatorConfig();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 400;

        var layer = new LayerInfo();
        layer.allowFruitBelow = false;
        layer.blockDetonation = true;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.allowNeigboorDetonation = false;

        layer.solverScoreCreate = 1.5f;
        layer.solverScoreRemove = 0.0f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        c.removeTemplate.showNewImmediate = false;
        c.removeDuration = 250;
        c.removeScore = 0;

        c.layerInfo = layer;

        c.noDetonation = true;
        c.stepsBeforeCreation = 3;
        c.createFruits = 3;
        // The count matches FruitCreator2; only the colour of the template differs.
        c.fruitTemplate = new Fruit(0, StandartFruitColor.Blue, 1);

        return c;
    }

}
