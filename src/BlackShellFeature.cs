/*
 * Builds a top cover layer whose algorithm extension is BlackShell_AlgorithmExtension, so shells
 * can grow between moves. The config is built statically and passed to the base constructor. It
 * carries a task type looked up by the feature's name and a creator delegate, so the base builds
 * the custom extension. init registers a level-info extension id for BlackShell_LevelInfo. The
 * extra level reader then fills that info's maxLayers from the level JSON, using a default of 3
 * when the value is not positive.
 */
using System.Collections.Generic;

public class BlackShellFeature : StandartLayers
{
    public const string FeatureName = "BlackShell";
    public const string LevelInfoField = "blackShell";
    const int DEFAULT_BLACK_SHELL_MAX_LAYERS = 3;

    static AlgorithmExtensionCreator aiv;

    public BlackShellFeature() : base(getConfig()) { }

    static AlgorithmExtension CustomCreate(StandartLayers.Config config) {
        return new BlackShell_AlgorithmExtension(config);
    }
    private static StandartLayers.Config getConfig()
    {
        StandartLayers.Config config = new StandartLayers.Config();
        // This lookup runs during the constructor call, so FeatureManager.Instance must already
        // exist when the feature is constructed.
        config.aimInfo = FeatureManager.Instance.getTaskTypeByName(FeatureName);
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.drawOrder = 400; // поверх всех элементов, тасков и вычислений распространения

        LayerInfo linfo = new LayerInfo();
        linfo.allowFruitBelow = false;
        linfo.blockDetonation = true;
        linfo.blockMovement = true;
        linfo.isTopLayer = true;
        linfo.isBottomLayer = false;
        linfo.allowNeigboorDetonation = true;

        // A solver score of -1 for placing a shell and +1 for removing it.
        linfo.solverScoreCreate = -1; // плохо положить
        linfo.solverScoreRemove = +1;

        Layers_DetonationInfo dInfo = new Layers_DetonationInfo();
        dInfo.showDetonationEffect = true;
        dInfo.showNewImmediate = false;

        config.removeTemplate = dInfo;
        config.removeDuration = 150 * 2;
        config.removeScore = 50;

        config.layerInfo = linfo;

        // The base obtains its algorithm extension through this delegate, which builds a
        // BlackShell_AlgorithmExtension from the same config.
        config.algorithmCreator = new AlgorithmExtensionCreator(CustomCreate);

        return config;
    }

    #region [ Feature Method ]

    public override void init()
    {
        base.init();

        // Assigned after base.init. The reader and the algorithm extension use this id to fetch
        // the per-level BlackShell_LevelInfo.
        BlackShell_LevelInfo.LevelInfoId = LevelInfo.getExtensionID();
    }
    
    /// Reader
    private void readBlackShells(LevelInfo self, JSONObject level_info)
    {
        // The reader does nothing for levels without this feature's info, so their maxLayers is
        // never set here.
        if (self.hasExtensionInfo(config.levelInfoId))
        {
            BlackShell_LevelInfo info = self.getExtensionInfo<BlackShell_LevelInfo>(BlackShell_LevelInfo.LevelInfoId);
            info.maxLayers = level_info.getInt("blackShell_maxLayers");

            // For example, a read value of 0 or -2 becomes 3, and a value of 5 stays 5.
            if (info.maxLayers <= 0)
            {
                info.maxLayers = DEFAULT_BLACK_SHELL_MAX_LAYERS;
            }
        }
    }

    public override List<LevelReader> getLevelReaders()
    {
        List<LevelReader> list = base.getLevelReaders();
        // Appends to the base readers so the feature's normal level reading still happens first in
        // the list.
        list.Add(new LevelReader(this.readBlackShells));
        return list;
    }

    #endregion
}
