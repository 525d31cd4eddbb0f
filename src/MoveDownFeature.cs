/*
 * Adds a special fruit type that enters the board from above and is removed when it rests on a
 * cell with a chosen layer. At init the feature registers the fruit type and stores the fruit
 * type, level-info id and extension id in the shared config. The level reader copies per-level
 * limits from JSON into a MoveDown_LevelInfo. getAlgorithmExtensions builds the runtime extension
 * only for levels that received that info. init must run before the other methods, because they
 * read the ids it assigns.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveDown_LevelInfo
{
    /// <summary>
    /// Upper bound on how many of these fruits may be on the board at once; it is read from the
    /// "max_on_table" key.
    /// </summary>
    public int max_on_table;
    /// <summary>
    /// Upper bound on how many may appear over the whole level; the extension treats 0 as no limit.
    /// </summary>
    public int max_on_level;
    /// <summary>
    /// Number the extension tries to have on the board at start, counting predefined ones.
    /// </summary>
    public int on_start;
    public bool hasFeature = true;
}

public class MoveDownInfo
{
    public string featureName;
    public int detonateOnLayerId;
    public string fruitTypeName;
    public AimInfo aim;
    /// <summary>
    /// Compared with Random.value in createFruit: with 0.4, each eligible column gets roughly a 40%
    /// chance to spawn one of these fruits per move.
    /// </summary>
    public float newProbability = 0.4f;
    public float BLOCKED_PENALTY = -10;
    public float NOT_MOVED_PENALTY = -1;
    public float HEIGHT_PENALTY = -0.02f;
}

public class MoveDownFeature : Feature
{
    public class Config : MoveDownInfo
    {
        /// <summary>
        /// Key of the JSON object inside the level data that readLevelInfo looks for.
        /// </summary>
        public string levelInfoField;

        /// <summary>
        /// The four fields below are empty until init fills them.
        /// </summary>
        public int fruitType;
        public Fruit fruitTemplate;
        public int levelInfoId;
        public int extensionId;
    }

    private Config config;

    /// <summary>
    /// The constructor is protected, so a subclass must supply the config through setConfig before
    /// init runs.
    /// </summary>
    protected MoveDownFeature() { }

    protected void setConfig(Config newConfig)
    {
        config = newConfig;
    }

    public override void init()
    {
        int fruit_type = FruitType.getId();
        Fruit.registerConditionalType(fruit_type);

        Fruit template = new Fruit(0, 0, fruit_type, 0);
        config.fruitType = fruit_type;
        config.fruitTemplate = template;
        // The level-info slot id is stored so the reader and the extension reach the same
        // MoveDown_LevelInfo.
        config.levelInfoId = LevelInfo.getExtensionID();
        config.extensionId = AlgorithmExtension.assignExtensionID();
    }

    public override Dictionary<string, int> getFruitTypeMap()
    {
        Dictionary<string, int> map = new Dictionary<string, int>();

        map.Add(config.fruitTypeName, config.fruitType);

        return map;
    }

    private void readLevelInfo(LevelInfo self, JSONObject level_info)
    {
        // Levels without the field are left untouched, so getAlgorithmExtensions later adds no
        // extension for them.
        if (level_info.hasKey(config.levelInfoField))
        {
            var j = level_info.getObject(config.levelInfoField);
            var info = self.getExtensionInfo<MoveDown_LevelInfo>(config.levelInfoId);
            info.hasFeature = true;

            info.max_on_level = j.getInt("max_on_level");
            info.max_on_table = j.getInt("max_on_table");
            info.on_start = j.getInt("on_start");
        }
    }

    public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
    {
        // Returns null rather than an empty list when the level has no info for this feature.
        if (level.hasExtensionInfo(config.levelInfoId))
        {
            List<AlgorithmExtension> list = new List<AlgorithmExtension>();
            list.Add(new MoveDown_AlgorithmExtension(config));
            return list;
        }
        return null;
    }

    public override List<LevelReader> getLevelReaders()
    {
        List<LevelReader> list = new List<LevelReader>();

        list.Add(readLevelInfo);

        return list;
    }

    public override string getId() { return config.featureName; }
}
