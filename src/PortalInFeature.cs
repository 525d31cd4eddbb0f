/*
 * Configures a bottom layer that never detonates and whose graphic rotates with the table. It is
 * drawn in the fruit zone and shifted slightly downward from its cell. init then copies the
 * assigned layer id into a static field.
 */
using UnityEngine;

public class PortalInFeature : StandartLayers {
    public const string FeatureName = "PortalIn";
    public const string LevelInfoField = "portalIn";

    public static int LayerId = 0;

    public PortalInFeature() : base(getConfig()) { }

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
        // The layer is shifted 0.2 downward, the mirror image of PortalOut's shift of 0.2 upward.
        c.moveLayerRelative = new Vector2(0, -0.2f);
        c.drawZone = DrawZone.FruitZone;
        // This overrides the drawOrder of 200 set above, so the layer draws at 201.
        c.drawOrder = 201;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        layer.blockDetonation = false;
        layer.blockMovement = false;
        layer.isTopLayer = false;
        layer.isBottomLayer = true;
        layer.allowNeigboorDetonation = false;

        c.layerInfo = layer;
        
        return c;
    }

    public override void init() {
        base.init();
        // The value is copied after base.init, and it stays 0 before that.
        LayerId = config.layerInfo.layerId;
    }
}
