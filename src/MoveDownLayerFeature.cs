/*
 * Configures a bottom layer that never detonates and whose graphic rotates with the table, is
 * drawn in the score zone and is offset downward from its cell. init copies the assigned layer id
 * into a static field.
 */
using UnityEngine;

public class MoveDownLayerFeature : StandartLayers {
    public const string FeatureName = "MoveDownLayer";
    public const string LevelInfoField = "moveDownLayer";

    public static int LayerId = 0;

    public MoveDownLayerFeature() : base(getConfig()) { }

    static private StandartLayers.Config getConfig() {
        var c = new StandartLayers.Config();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 200;
        c.noDetonation = true;
        c.rotateWithTable = true;
        c.layerScale = 1f;
        c.moveLayer = true;
        // The offset is 0 horizontally and -0.65 vertically, more than three times the 0.2 shift
        // the portal layers use.
        c.moveLayerRelative = new Vector2(0, -0.65f);
        c.drawZone = DrawZone.ScoreZone;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        layer.blockDetonation = false;
        layer.blockMovement = false;
        layer.isTopLayer = false;
        layer.isBottomLayer = true;
        // No remove template, duration, score or solver scores are set for this layer.
        layer.allowNeigboorDetonation = false;

        c.layerInfo = layer;

        return c;
    }

    public override void init() {
        base.init();
        LayerId = config.layerInfo.layerId;
    }
}
