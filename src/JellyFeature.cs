/*
 * Configures a bottom layer under fruit that blocks neither movement nor detonation, has aim info
 * looked up by feature name, and scores 0.5 for removal in the solver.
 */
using UnityEngine;

public class JellyFeature : StandartLayers {
    public const string FeatureName = "Jelly";
    public const string LevelInfoField = "jelly";

    public JellyFeature() : base(getConfig()) { }

    static private StandartLayers.Config getConfig() {
        var c = new StandartLayers.Config();
        // This is reached from the constructor, so FeatureManager.Instance has to exist when
        // JellyFeature is built.
        c.aimInfo = FeatureManager.Instance.getTaskTypeByName(FeatureName);
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 200;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        layer.blockDetonation = false;
        layer.blockMovement = false;
        layer.isTopLayer = false;
        layer.isBottomLayer = true;
        layer.allowNeigboorDetonation = false;
        layer.solverScoreCreate = 0;
        // There is no create score, unlike Honey, which otherwise has the same layer flags.
        layer.solverScoreRemove = 0.5f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        c.removeTemplate.showNewImmediate = false;
        c.removeDuration = 300;
        c.removeScore = 50;

        c.layerInfo = layer;

        return c;
    }

}
