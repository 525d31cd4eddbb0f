/*
 * Adds a flying top layer that, when it starts flying from a cell, applies a replacement there
 * unless that point was hit by a detonation during the current pass. NegativeFlyingFeature
 * reserves an extension id for a Replacement_AlgorithmExtension before base.init. It places that
 * extension ahead of the base extensions, and it adds a level reader that enables the replacement
 * feature for levels that use this layer. The flying extension resolves the replacement extension
 * by that id in its own init. It clears its set of detonated points at the start of each
 * detonateEverything pass.
 */
using System.Collections.Generic;
using UnityEngine;


public class NegativeFlying_AlgorithmExtension : FlyingLayer_AlgorithmExtension {

    /// <summary>
    /// This id is reserved by NegativeFlyingFeature.init and turned into the live extension in
    /// init.
    /// </summary>
    private readonly int replacementExtensionId;
    private Replacement_AlgorithmExtension replacementExtension;

    /// <summary>
    /// The dictionary is used as a set: only the presence of a key is checked, and the stored 1 is
    /// never read.
    /// </summary>
    private readonly Dictionary<Point, int> bees_detonated_near = new Dictionary<Point, int>();

    public NegativeFlying_AlgorithmExtension(StandartLayers.Config config, int replacementExtensionId) : base(config) {
        this.replacementExtensionId = replacementExtensionId;
    }

    public override void init() {
        base.init();
        this.replacementExtension = algorithm.getExtension<Replacement_AlgorithmExtension>(replacementExtensionId);
    }

    protected override bool canFlyToCell(Cell cell) {
        // A cell can be targeted only when it has a fruit of type 1 and does not block movement.
        return Cell.hasFruit(cell) && cell.fruit.type == 1 && !cell.blockMovement;
    }

    protected override void onLayerStartingFlying(int delay, FigureDetonation info, Point point, Cell cell) {
        // Points hit during the current pass are skipped, so no replacement is applied where a
        // detonation has just landed.
        if (!bees_detonated_near.ContainsKey(point)) {
            replacementExtension.applyReplacement(delay, info, point, cell);
        }
    }

    protected override void onLayerUnderDetonation(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) {
        // The point is marked whether or not the hit came from a neighbour; repeated hits just
        // overwrite the same key.
        bees_detonated_near[point] = 1;
    }

    protected override void hook_detonateEverything_start(bool user_initated) {
        // The set is cleared before calling the base, so marks from one pass never suppress
        // replacements in the next.
        bees_detonated_near.Clear();

        base.hook_detonateEverything_start(user_initated);
    }
}

public class NegativeFlyingFeature : FlyingLayerFeature {
    public const string FeatureName = "NegativeFlying";
    public const string LevelInfoField = "negativeFlying";

    /// <summary>
    /// Each replacement kind is paired with a number; Beton carries 3 and the others 1. The same
    /// list is shared by the level reader and the Replacement extension.
    /// </summary>
    public static List<ReplacementPair> replacements = new List<ReplacementPair>() {
        new ReplacementPair(Replacement.Chocolate, 1),
        new ReplacementPair(Replacement.Beton, 3),
        new ReplacementPair(Replacement.Gum, 1),
        new ReplacementPair(Replacement.Spiral, 1),        
    };


    private static int replacementExtensionId = 0;
    public static int AlgorithmExtensionId = 0;

    public NegativeFlyingFeature() : base(getConfig()) { }

    public override void init() {
        // The id is reserved before base.init, so any extension created afterwards through
        // CustomCreate gets this id rather than 0.
        replacementExtensionId = AlgorithmExtension.assignExtensionID();
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    static private AlgorithmExtension CustomCreate(StandartLayers.Config config) {
        return new NegativeFlying_AlgorithmExtension(config, replacementExtensionId);
    }

    static private FlyingLayerFeature.FlyConfig getConfig() {
        var c = new FlyingLayerFeature.FlyConfig();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 400;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        layer.blockDetonation = true;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.allowNeigboorDetonation = false;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = false;
        c.removeTemplate.showNewImmediate = true;
        c.removeDuration = 1;
        c.removeScore = 0;

        c.layerInfo = layer;

        c.algorithmCreator = CustomCreate;

        c.noDetonation = true;

        return c;
    }

    private void additionalReader(LevelInfo self, JSONObject level_info) {
        // Replacement is enabled only for levels that carry this feature's extension info.
        if (self.hasExtensionInfo(config.levelInfoId)) {
            ReplacementFeature.enableFeature(self, replacements);
        }
    }

    public override List<LevelReader> getLevelReaders() {
        var origin = base.getLevelReaders();
        origin.Add(new LevelReader(additionalReader));

        return origin;
    }


    public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level) {
        // A null result from the base is replaced with an empty list.
        var origin = base.getAlgorithmExtensions(level) ?? new List<AlgorithmExtension>();

        // The Replacement extension goes first, under the same id the flying extension later looks
        // up.
        var extensions = new List<AlgorithmExtension>() {
            new Replacement_AlgorithmExtension(replacementExtensionId, replacements),
        };
        extensions.AddRange(origin);

        return extensions;
    }


}
