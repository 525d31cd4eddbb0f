/*
 * Loads and caches level data grouped into collections whose level ranges come from
 * GeneratedScore. To serve a level, it finds the collection whose range holds the id, then reads
 * that collection's JSON resource. The read happens either synchronously on a cache miss or
 * through loading tasks that preload before a scene switch. Collections and levels are both cached
 * by id. It also keeps the last level's resource holder, unloading the previous one when a new one
 * is set. Player progress is derived from the count of stored scores.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using Sources.Utilities.Loading;

public class LevelManager {
    // ReSharper disable once InconsistentNaming
    private static LevelManager instance;

    private readonly Dictionary<int, CollectionShort> Collection_ShortInfo = new Dictionary<int, CollectionShort>();

    public readonly List<CollectionShort> CollectionIds = new List<CollectionShort>();

    private readonly Dictionary<int, Collection> loadedCollections = new Dictionary<int, Collection>();
    private readonly Dictionary<int, LevelInfo> loadedLevels = new Dictionary<int, LevelInfo>();

    private ResourceHolder lastLevelResources;

    private List<int> _hard_levels;


    private LevelManager() {
        foreach (var colInfo in GeneratedScore.Collections) {
            Collection_ShortInfo.Add(colInfo.id, colInfo);
            CollectionIds.Add(colInfo);
        }
    }

    /// <summary>
    /// An unknown id falls back to the last listed collection. This throws if no collections exist.
    /// </summary>
    private CollectionShort getShortCollectionById(int coll_id) {
        if (Collection_ShortInfo.ContainsKey(coll_id)) {
            return Collection_ShortInfo[coll_id];
        }
        return CollectionIds[CollectionIds.Count - 1];
    }
        
    /// <summary>
    /// Synchronous fallback that logs a warning because the collection was expected to be
    /// preloaded. Only a non-null result is cached, so a failed read is retried on the next call.
    /// </summary>
    private Collection getCollectionSync(int id) {
        if (loadedCollections.ContainsKey(id)) {
            return loadedCollections[id];
        }
        Debug.LogWarning("Collection with id: " + id + " is not loaded!");
        var coll = getShortCollectionById(id);
        var tmp = new Collection(coll);
        tmp = Sources.Utilities.Loading.JsonResource.readResouceFromFile("collections/json/col" + id, tmp);
        if (tmp != null) {
            loadedCollections[id] = tmp;
        }
        return tmp;
    }

    /// <summary>
    /// Levels are 1-based and scores are stored in order, so 10 stored scores make level 11 next.
    /// </summary>
    public int playerNextLevel {
        get { return Api.Instance.currentPlayer.level.Count + 1; }
    }

    /// <summary>
    /// Keeps the last range that contains the id and defaults to collection 1 when none does. For
    /// example, with ranges 1–20 and 21–40, level 25 maps to the second collection.
    /// </summary>
    private int getLevelCollectionId(int level_id) {
        int level_collection_id = 1;
        foreach (var info in CollectionIds) {
            if (info.firstLevel <= level_id && level_id <= info.lastLevel) {
                level_collection_id = info.id;
            }
        }
        return level_collection_id;
    }

    public List<int> hardLevels {
        get {
            if (_hard_levels == null) {
                _hard_levels = new List<int>(GeneratedScore.HardLevels);
            }
            return _hard_levels;
        }
    }

    public bool isHardLevel(ILevelInfoExtra levelInfoExtra) {
        return levelInfoExtra.canBeHard() && hardLevels.Contains(levelInfoExtra.getDisplayedLevelId());
    }

    /// <summary>
    /// Level 1 is at index 0. Any id outside the stored list reads as 0, the same as an unplayed
    /// level.
    /// </summary>
    private int getPlayerScore(Player player, int level_id) {
        int idx = level_id - 1;
        if (idx >= 0 && idx < player.level.Count) {
            return player.level[idx];
        }
        return 0;
    }

    /// <summary>
    /// Null results are cached too, so a level beyond the last one, or one whose collection failed
    /// to load, is not retried until relogin replaces the instance.
    /// </summary>
    public LevelInfo getLevelById(int level_id) {
        if (loadedLevels.ContainsKey(level_id)) {
            return loadedLevels[level_id];
        }
        if (level_id > getGameLastLevelId()) {
            loadedLevels[level_id] = null;
            return null;
        }
        int level_collection_id = getLevelCollectionId(level_id);
        var collection = getCollectionSync(level_collection_id);
        if (collection != null) {
            return loadedLevels[level_id] = collection.getLevel(level_id);
        }
        loadedLevels[level_id] = null;
        return null;
    }

    private HashSet<int> getNotLoadedCollections(IEnumerable<int> collections) {
        HashSet<int> notLoaded = new HashSet<int>();
        foreach (int id in collections) {
            if (!loadedCollections.ContainsKey(id)) {
                notLoaded.Add(id);
            }
        }
        return notLoaded;
    }

    /// <summary>
    /// Only levels absent from loadedLevels count, including any cached as null.
    /// </summary>
    private HashSet<int> getNotLoadedLevels(IEnumerable<int> levels) {
        HashSet<int> notLoaded = new HashSet<int>();
        foreach (int id in levels) {
            if (!loadedLevels.ContainsKey(id)) {
                notLoaded.Add(id);
            }
        }
        return notLoaded;
    }

    private LoadingTask getCollectionLoadingTask(int id) {
        return new LoadingTaskCoroutineSimple((percents) => { return loadCollectionAsync(percents, id); });
    }

    /// <summary>
    /// The result is seeded with a Collection built from the short info for the read to fill. It is
    /// stored only if the read leaves it non-null.
    /// </summary>
    private IEnumerator loadCollectionAsync(CallbackPercents percents, int colId) {
        var result = new Sources.Utilities.Loading.JsonResource.Result<Collection>();
        var coll = getShortCollectionById(colId);
        result.value = new Collection(coll);
        yield return Sources.Utilities.Loading.JsonResource.readResouceFromFileAsync("collections/json/col" + colId, percents, result);
        if (result.value != null) {
            loadedCollections[colId] = result.value;
        }
    }

    /// <summary>
    /// Returns null for an empty set. Otherwise each collection gets an equal weight of 1.
    /// </summary>
    private LoadingTask getCollectionsLoadingTask(HashSet<int> ids) {
        if (ids.Count == 0) {
            return null;
        }
        LoadingTaskList list = new LoadingTaskList();
        foreach (int id in ids) {
            list.addTask(getCollectionLoadingTask(id), 1);
        }
        return list;
    }

    /// <summary>
    /// Returns null when every needed collection is already loaded, so callers must check for null.
    /// Levels in the same collection collapse into one load through the sets.
    /// </summary>
    public LoadingTask getPreloadLevelsLoadingTask(IEnumerable<int> ids) {
        HashSet<int> notLoadedLevels = getNotLoadedLevels(ids);
        List<int> notLoadedCollectionIds = new List<int>();
        foreach (int id in notLoadedLevels) {
            notLoadedCollectionIds.Add(getLevelCollectionId(id));
        }
        HashSet<int> notLoadedColIds = getNotLoadedCollections(notLoadedCollectionIds);
        if (notLoadedColIds.Count > 0) {
            return getCollectionsLoadingTask(notLoadedColIds);
        }
        return null;
    }

    /// <summary>
    /// Passing the current holder does nothing. The first holder is simply kept, and any other
    /// holder unloads the previous one before replacing it.
    /// </summary>
    public void setLevelResources(ResourceHolder resourceHolder) {
        if (resourceHolder == lastLevelResources) {
        } else if (lastLevelResources == null) {
            lastLevelResources = resourceHolder;
        } else {
            lastLevelResources.unload();
            lastLevelResources = resourceHolder;
        }
    }

    public LoadingTask getUnloadLevelResourcesTask() {
        // The callback is invoked before the unload runs. The field is cleared even when there was
        // nothing to unload.
        return new LoadingTaskSimple((percents, callback) => {
            callback();
            if (lastLevelResources != null) {
                lastLevelResources.unload();
            }
            lastLevelResources = null;
        });
    }

    public void openChooseLevelScene(ChooseLevelScene.Params args = null) {
        if (args == null) {
            args = new ChooseLevelScene.Params();
        }
        // Weights total 100 either way: 20 for preload, 5 for unload and 75 for the scene, or 5
        // and 95 when nothing needs preloading.
        LoadingTask loadWithSwitchLevelTask = getPreloadLevelsLoadingTask(new List<int>() {
            playerNextLevel
        });
        LoadingTaskList task = new LoadingTaskList();
        if (loadWithSwitchLevelTask != null) {
            task.addTask(loadWithSwitchLevelTask, 20);
        }
        task.addTask(getUnloadLevelResourcesTask(), 5);
        task.addTask(ChooseLevelScene.getLoadingTask(args), loadWithSwitchLevelTask == null ? 95 : 75);
        LoadingScene.executeLoadingTaskInteractive(task);
    }

    public int getGameLastLevelId() {
        return GeneratedScore.Scores.Length;
    }

    /// <summary>
    /// With 500 levels and next level 498, this gives 3. It reaches 0 once all levels are passed.
    /// </summary>
    public int getRemainingLevelsCount() {
        int lastLevel = getGameLastLevelId();
        return lastLevel - playerNextLevel + 1;
    }
    
    public bool isAllLevelsPassed() {
        return getGameLastLevelId() < playerNextLevel;
    }

    public bool isNoMoreLevel() {
        return isAllLevelsPassed();
    }

    /// <summary>
    /// Writes only when no nonzero score is stored, so replaying a finished level changes nothing.
    /// The level-up log reads the score count after the write call.
    /// </summary>
    public void setLevelScore(int level_id, int score, int piggyCoins) {
        var player = Api.Instance.currentPlayer;
        int score_ = getPlayerScore(player, level_id);
        if (score_ == 0) {
            ApiLevel.Instance.setLevelScore(level_id, score, piggyCoins);
            Statistics2.logLevelUp(player.level.Count + 1);
        }
    }

    public static string formatScore(int n) {
        return NumbersFormat.formatLongNumber(n);
    }

    /// <summary>
    /// Returns the player's next level, not the game's last level; getGameLastLevelId gives that.
    /// </summary>
    public int getLastLevelId() {
        return playerNextLevel;
    }

    /// <summary>
    /// Drops the instance so the next access rebuilds it with empty caches. The held level
    /// resources are released without unload being called.
    /// </summary>
    public static void relogin() {
        instance = null;
    }

    public static LevelManager Instance {
        get {
            if (instance == null) {
                instance = new LevelManager();
            }
            return instance;
        }
    }
}
