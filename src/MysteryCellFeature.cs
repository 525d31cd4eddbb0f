/*
 * Adds a mystery fruit that, when detonated, is handed to a replacement extension along with a
 * fixed static list of eight replacement pairs. init creates the fruit type, the
 * CustomFruit_Config and a fresh extension id. That id is shared by the two extensions that
 * getAlgorithmExtensions adds, so the mystery extension can find the replacement extension at
 * runtime. The level reader, which also runs from enableFeature, enables ReplacementFeature with
 * the same list for levels that carry this feature's info.
 */
using System.Collections.Generic;

public class MysteryCellFeature : AutoCreateFruitsFeature
{
    /// <summary>
    /// Static and shared by every instance. The reader and both extensions receive this same list
    /// object.
    /// </summary>
    public static List<ReplacementPair> replacements;

    public const string FeatureName = "MysteryCell";
    public const string LevelInfoField = "mysteryCell";
    public static int FruitTypeId = 0;

    private CustomFruit_Config fruitConfig;
    private int replacementExtensionId = 0;

    static MysteryCellFeature()
    {
        replacements = new List<ReplacementPair>();
        replacements.Add(new ReplacementPair(Replacement.Chocolate, 1));
        // Beton's entry is given 3, while each of the other seven entries is given 1.
        replacements.Add(new ReplacementPair(Replacement.Beton, 3));
        replacements.Add(new ReplacementPair(Replacement.Gum, 1));
        replacements.Add(new ReplacementPair(Replacement.Grate, 1));
        replacements.Add(new ReplacementPair(Replacement.StripedFruit, 1));
        replacements.Add(new ReplacementPair(Replacement.SuperFruit, 1));
        replacements.Add(new ReplacementPair(Replacement.Bomb, 1));
        replacements.Add(new ReplacementPair(Replacement.Spiral, 1));

        FruitTypeId = 0;
    }

    public MysteryCellFeature() { }

    ///////////////////
    /// Feature Class //
    ///////////////////
    public override Dictionary<string, int> getFruitTypeMap()
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        map.Add(FeatureName, fruitConfig.fruitType);
        return map;
    }

    public override void init()
    {
        int fruitType = FruitType.getId();

        Fruit prototype = new Fruit(0, 0, fruitType, 0);

        AutoCreateFruitsFeature.Config config = new AutoCreateFruitsFeature.Config();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitTemplate = prototype;

        fruitConfig = new CustomFruit_Config();
        // A null aim means the mystery fruit is tied to no task type.
        fruitConfig.aim = null;
        fruitConfig.allowDetonation = true;
        fruitConfig.detonateAsNeigboor = true;
        fruitConfig.featureName = FeatureName;
        fruitConfig.fruitType = fruitType;
        
        // Shared between Replacement_AlgorithmExtension and MysteryCell_AlgorithmExtension so the
        // second can look up the first by id.
        replacementExtensionId = AlgorithmExtension.assignExtensionID();

        setConfig(config);

        // Set before base.init here, so FruitTypeId is already valid while the base init runs.
        FruitTypeId = fruitConfig.fruitType;
        base.init();
    }

    // --- readMythery
    private void readMysteryCell(LevelInfo self, JSONObject level_info) {
        // The JSON argument is never read, so passing null from enableFeature works the same way
        // as a normal read.
        if (self.hasExtensionInfo(config.levelInfoId)) {
            ReplacementFeature.enableFeature(self, replacements);
        }
    }
    
    public override void enableFeature(LevelInfo self) {
        base.enableFeature(self);
        readMysteryCell(self, null);
    }

    public override List<LevelReader> getLevelReaders() {
        List<LevelReader> list = base.getLevelReaders();
        list.Add(new LevelReader(readMysteryCell));
        return list;
    }
    
    public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
    {
        List<AlgorithmExtension> exts = base.getAlgorithmExtensions(level);

        // The base may return null, so a list is created before the two extensions are added.
        if (exts == null)
        {
            exts = new List<AlgorithmExtension>();
        }

        // Unlike the other fruit features in these files, both extensions are added without
        // checking the level's info. The replacement extension comes first in the list.
        exts.Add(new Replacement_AlgorithmExtension(replacementExtensionId, replacements));
        exts.Add(new MysteryCell_AlgorithmExtension(this.fruitConfig, replacementExtensionId));

        return exts;
    }
}
