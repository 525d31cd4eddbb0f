/*
 * Configures the tap layer, a bottom layer that leaves the cell free for movement, detonation and
 * fruit, with noDetonation set. It is drawn in the score zone, rotates with the table and is
 * offset by moveLayerRelative. Its algorithm extension turns each tap into a custom fruit spawn
 * point. When a level is read, readTap enables the features whose fruits the level's taps can
 * spawn, so those extensions exist at play time.
 */
using System.Collections.Generic;

public class TapFeature : StandartLayers
{
    public const string FeatureName = "Tap";
    public const string LevelInfoField = "tap";

    public TapFeature() : base(getConfig())
    {
        
    }

    private static AlgorithmExtension CustomCreate(Config config)
    {
        return new TapLayer_AlgorithmExtension(config);
    }

    private static Config getConfig()
    {
        Config info = new Config();
        info.aimInfo = null;
        info.featureName = FeatureName;
        info.levelInfoField = LevelInfoField;
        info.drawOrder = 400;
        info.noDetonation = true;

        LayerInfo layerInfo = new LayerInfo();
        layerInfo.allowFruitBelow = true;
        layerInfo.blockDetonation = false;
        layerInfo.blockMovement = false;
        layerInfo.isTopLayer = false;
        layerInfo.isBottomLayer = true;
        layerInfo.allowNeigboorDetonation = false;
        info.rotateWithTable = true;
        info.layerScale = 1f;
        info.moveLayer = true;
        info.moveLayerRelative = new UnityEngine.Vector2(0f, 0.26f);
        info.drawZone = DrawZone.ScoreZone;
        info.layerInfo = layerInfo;
        info.algorithmCreator = CustomCreate;
        return info;
    }

    /// <summary>
    /// Each entry is an array whose element 1 is a FruitSpawnType code. The codes for spiral,
    /// mystery and the two collect kinds request their feature, and plain color codes need nothing
    /// extra. E.g. codes 7, 7 and 2 enable Spiral once. Non-array entries are skipped, and a level
    /// without the field is left unchanged.
    /// </summary>
    private void readTap(LevelInfo self, JSONObject level_info)
    {
        var itemsArray = level_info.getArray(LevelInfoField);
        if(itemsArray != null)
        {
            List<string> requestedFeatures = new List<string>();
            for (int i = 0; i < itemsArray.Count; i++)
            {
                var jarr = itemsArray.getArray(i);
                if(jarr != null)
                {
                    int spawnType = jarr.getInt(1);
                    if(spawnType == FruitSpawnType.SPAWN_SPIRALL)
                    {
                        if(requestedFeatures.Contains("Spiral") == false)
                        {
                            requestedFeatures.Add("Spiral");
                        }
                    }
                    else if (spawnType == FruitSpawnType.SPAWN_MYSTERY)
                    {
                        if(requestedFeatures.Contains("MysteryCell") == false)
                        {
                            requestedFeatures.Add("MysteryCell");
                        }
                    }
                    else if (spawnType == FruitSpawnType.SPAWN_COLLECT1)
                    {
                        if (requestedFeatures.Contains("Collect1") == false)
                        {
                            requestedFeatures.Add("Collect1");
                        }
                    }
                    else if (spawnType == FruitSpawnType.SPAWN_COLLECT2)
                    {
                        if (requestedFeatures.Contains("Collect2") == false)
                        {
                            requestedFeatures.Add("Collect2");
                        }
                    }
                }
            }

            // Enabling runs after the scan, so each feature is requested at most once per level.
            foreach (var item in requestedFeatures)
            {
                FeatureManager.Instance.enableFeature(self, item);
            }
        }
    }

    /// <summary>
    /// Keeps the base readers first and appends readTap.
    /// </summary>
    public override List<LevelReader> getLevelReaders()
    {
        List<LevelReader> result = base.getLevelReaders();
        result.Add(readTap);
        return result;
    }
}
