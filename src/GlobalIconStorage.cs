/*
 * Holds the project's named sprites, prefabs and DragonBones clips in lists filled in the
 * inspector and serves them by name. GlobalIconStorage exposes one instance through Instance and
 * survives scene loads. Each storage class builds a name lookup the first time it is queried and
 * returns null, with a log message, when a name is missing.
 */
using System;
using System.Collections.Generic;
using DragonBones.Unity;
using UnityEngine;

public class GlobalIconStorage : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is still null for any code that runs before this object's Start.
    /// </summary>
    public static GlobalIconStorage Instance = null;

    public IconStorage aimIcons;
    public IconStorage heroIcons;
    public IconStorage aimFlyIcons;
    public IconStorage boosterIcons;
    public IconStorage coinsStorage;
    public IconStorage livesStorage;
    public PrefabStorage extensions;
    public PrefabStorage saleButtons;

    public List<Sprite> avatars = new List<Sprite>();

    public AnimationStorage heroesLevelAnimations;

    /// <summary>
    /// Out-of-range ids, including negatives, fall back to the first avatar: with 3 avatars, id 5
    /// returns avatars[0]. The list must not be empty.
    /// </summary>
    public Sprite getDefaultAvatar(int id)
    {
        if (id >= 0 && id < avatars.Count)
        {
            return avatars[id];
        }
        return avatars[0];
    }

    void Start()
    {
        Instance = this;
        // Keeps this storage alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }
}

[Serializable]
public class PrefabStorage
{
    [Serializable]
    public class Prefabs
    {
        public string name;
        public GameObject prefab;
    }

    public List<Prefabs> prefabs;

    Dictionary<string, GameObject> _dic;
    Dictionary<string, GameObject> dictionary {
        get {
            // Built once on first access, so later edits to prefabs are not seen; when a name
            // appears twice, the last entry wins.
            if (_dic == null) {
                _dic = new Dictionary<string, GameObject>();
                foreach (Prefabs texture in prefabs) {
                    _dic[texture.name] = texture.prefab;
                }
            }

            return _dic;
        }
    }

    public GameObject getExtensionPrefabObject(string name) {
        Dictionary<string, GameObject> dic = dictionary;
        if (dic.ContainsKey(name)) {
            return dic[name];
        }

        // A missing prefab logs an error, while missing icons and clips below only log warnings.
        Debug.LogError("Feature prefab not found: " + name);
        return null;
    }
}

[Serializable]
public class IconStorage
{
    [Serializable]
    public class IconPair
    {
        public string name;
        public Sprite sprite;
    }

    public List<IconPair> textures;
    
    Dictionary<string, Sprite> _dic;
    Dictionary<string, Sprite> dictionary
    {
        get
        {
            if(_dic == null)
            {
                _dic = new Dictionary<string, Sprite>();
                foreach (IconPair texture in textures)
                {
                    _dic[texture.name] = texture.sprite;
                }
            }
            
            return  _dic;
        }
    }

    public Sprite getIcon(string id)
    {
        // A null id returns null without a warning.
        if(id == null)
            return null;
        
        Dictionary<string, Sprite> dic = this.dictionary;
        if (dic.ContainsKey(id))
        {
            return dic[id];
        }

        Debug.LogWarning("Texture missing " + id);
        return null;
    }
}

[Serializable]
public class AnimationStorage
{
    [Serializable]
    public class AnimationPair
    {
        public string name;
        public DragonBonesClip clip;
    }

    public List<AnimationPair> animations;

    Dictionary<string, DragonBonesClip> _dic;

    /// <summary>
    /// Uses the same lazy lookup as the other storages, where a duplicate name keeps the last
    /// entry.
    /// </summary>
    Dictionary<string, DragonBonesClip> dictionary {
        get {
            if(_dic == null)
            {
                _dic = new Dictionary<string, DragonBonesClip>();
                foreach (AnimationPair clip in animations)
                {
                    _dic[clip.name] = clip.clip;
                }
            }

            return  _dic;
        }
    }

    public DragonBonesClip getClip(string id) {
        if(id == null)
            return null;
        
        Dictionary<string, DragonBonesClip> dic = this.dictionary;
        if (dic.ContainsKey(id))
        {
            return dic[id];
        }

        Debug.LogWarning("Animation missing: " + id);
        return null;
    }
}
