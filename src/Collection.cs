/*
 * Holds the raw JSON of each level in a numbered range and builds a LevelInfo from it on first
 * request. fromJSON reads only the keys from firstLevel to lastLevel inclusive from the levels
 * object, and parses each stored string as its own JSON.
 */
using System.Collections.Generic;
using UnityEngine;

public class Collection : CollectionShort
{
    public Dictionary<int, JSONObject> levels = new Dictionary<int, JSONObject>();
    public Dictionary<int, LevelInfo> levelInfos = new Dictionary<int, LevelInfo>();

    public Collection(CollectionShort collection)
    {
        this.id = collection.id;
        this.firstLevel = collection.firstLevel;
        this.lastLevel = collection.lastLevel;
    }

    public Collection()
    {

    }

    /// <summary>
    /// Results are cached, including a null for a missing level. A level whose JSON arrives later
    /// through setLevelJSON therefore still returns the cached null, and a built LevelInfo is not
    /// rebuilt.
    /// </summary>
    public LevelInfo getLevel(int levelId)
    {
        if (!levelInfos.ContainsKey(levelId))
        {
            if (levels.ContainsKey(levelId))
            {
                levelInfos[levelId] = new LevelInfo(levelId, levels[levelId], id);
            }
            else
            {
                Debug.Log("Missing level=" + levelId);
                levelInfos[levelId] = null;
            }
        }

        return levelInfos[levelId];
    }

    public void setLevelJSON(int levelId, JSONObject obj)
    {
        levels[levelId] = obj;
    }

    public JSONObject getLevelJSON(int levelId)
    {
        if (levels.ContainsKey(levelId))
        {
            return levels[levelId];
        }
        else
        {
            return null;
        }
    }

    public override void fromJSON(JSONObject obj)
    {
        JSONObject levelsObj = obj.getObject("levels");

        for (int i = firstLevel; i <= lastLevel; i++)
        {
            string key = i.ToString();
            if (levelsObj.hasKey(key))
            {
                // Each level is stored as a JSON string inside the object, so it is parsed again
                // here.
                levels[i] = new JSONObject(levelsObj.getString(key));
            }
        }
    }
}
