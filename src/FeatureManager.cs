/*
 * Holds one shared registry, reached through Instance, that collects features and task-type
 * descriptors. Each added feature is initialised first. Its four name-to-number maps are then
 * merged into shared lookup tables, its level readers are appended to one list, and it is indexed
 * by id when it has one. Task types are registered by name, apart from features.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StringToInt {
    private readonly Dictionary<string, int> _dic = new Dictionary<string, int>();

    /// <summary>
    /// Finds a name by scanning every entry and returns null when no name maps to id. If several
    /// names share the id, which one comes back depends on dictionary enumeration order.
    /// </summary>
    public string invertValue(int id) {
        foreach (KeyValuePair<string, int> entry in _dic) {
            if (entry.Value == id) {
                return entry.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// A key already present keeps its first value, so the earliest added map wins for repeated
    /// names. A null map is ignored.
    /// </summary>
    public void addDictionary(Dictionary<string, int> dic) {
        if (dic == null) {
            return;
        }
        foreach (KeyValuePair<string, int> entry in dic) {
            if (!_dic.ContainsKey(entry.Key)) {
                _dic[entry.Key] = entry.Value;
            }
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown key, so call hasValue first when the key may be
    /// absent.
    /// </summary>
    public int getValue(string key) {
        return _dic[key];
    }

    public bool hasValue(string key) {
        return _dic.ContainsKey(key);
    }
}

public class FeatureManager {
    public const string BossTaskName = "Boss";

    private readonly List<Feature> _features = new List<Feature>();
    private readonly List<LevelReader> _levelReader = new List<LevelReader>();

    public StringToInt colorMapping = new StringToInt();
    public StringToInt fruitTypeMapping = new StringToInt();
    public StringToInt fruitLineDirectionMapping = new StringToInt();
    public StringToInt aimTaskTagMapping = new StringToInt();
    public AimInfo bossTasksAimInfo;

    private readonly Dictionary<string, AimInfo> taskTypes = new Dictionary<string, AimInfo>();
    private readonly Dictionary<string, Feature> featuresIds = new Dictionary<string, Feature>();

    /// <summary>
    /// init runs before the maps are read, so a feature's maps may depend on it. A later feature
    /// with the same id replaces the earlier one in featuresIds, but both stay in _features.
    /// </summary>
    public void addFeature(Feature feature) {
        _features.Add(feature);
        feature.init();

        colorMapping.addDictionary(feature.getColorsMap());
        fruitTypeMapping.addDictionary(feature.getFruitTypeMap());
        fruitLineDirectionMapping.addDictionary(feature.getFruitLineDirectionMap());
        aimTaskTagMapping.addDictionary(feature.getAimTaskTagsMap());

        Algorithm.appendList(_levelReader, feature.getLevelReaders);

        string featureId = feature.getId();
        if (featureId != null) {
            featuresIds[featureId] = feature;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when no added feature had this id.
    /// </summary>
    public void enableFeature(LevelInfo self, string feature_id) {
        featuresIds[feature_id].enableFeature(self);
    }
    
    /// <summary>
    /// Returns the live list, so a caller's changes alter what the manager holds.
    /// </summary>
    public List<LevelReader> getLevelReaders() {
        return _levelReader;
    }

    public List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level) {
        List<AlgorithmExtension> result = new List<AlgorithmExtension>();
        foreach (Feature feature in _features) {
            List<AlgorithmExtension> extension = feature.getAlgorithmExtensions(level);
            if (extension != null) {
                result.AddRange(extension);
            }
        }
        return result;
    }

    /// <summary>
    /// A repeated name throws before the descriptor is stored or given a taskType.
    /// </summary>
    public void registerTaskType(AimInfo info) {
        string taskTypeName = info.taskTypeName;
        if (taskTypes.ContainsKey(taskTypeName)) {
            throw new Exception("TaskType already registered=" + taskTypeName);
        }
        taskTypes[taskTypeName] = info;
        info.taskType = TaskType.getId();
    }

    /// <summary>
    /// The boss descriptor is kept out of taskTypes, so getTaskTypeByName cannot find it. A later
    /// call replaces it.
    /// </summary>
    public void registerBossTaskInfo(AimInfo info) {
        info.taskTypeName = FeatureManager.BossTaskName;
        info.taskType = 0;
        bossTasksAimInfo = info;
    }

    /// <summary>
    /// Logs an error and returns null for an unknown name instead of throwing.
    /// </summary>
    public AimInfo getTaskTypeByName(string name) {
        if (!taskTypes.ContainsKey(name)) {
            Debug.LogError("No task info=" + name);
            return null;
        }
        return taskTypes[name];
    }
    
    // ReSharper disable once InconsistentNaming
    private static FeatureManager instance;
    public static FeatureManager Instance {
        get {
            if (instance == null) {
                instance = new FeatureManager();
            }
            return instance;
        }
    }
}
