/*
 * Declares two serializable concrete subclasses that close the generic prefab-dictionary types
 * over DragonBonesFile: a builder, and a dictionary keyed by string.
 */
using DragonBones.Unity;

namespace Sources.DeveloperTools.PrefabDictionaryDragonBonesFile {
    [System.Serializable]
    public class PrefabDictionaryBuilder_DragonBonesFile : MireRa.DeveloperTools.CustomDictionaries.PrefabDictionaryBuilder<
        PrefabDictionaryDragonBonesFile, DragonBonesFile> { }

    [System.Serializable]
    public class PrefabDictionaryDragonBonesFile : MireRa.DeveloperTools.CustomDictionaries.PrefabDictionary<string,
        DragonBonesFile> { }
}
