/*
 * Declares a contract that supplies a sequence of string keys for a prefab dictionary.
 */
using System.Collections.Generic;

namespace MireRa.DeveloperTools.CustomDictionaries
{
    public interface IPrefabDictionaryBuilder
    {
        IEnumerable<string> getKeys();
    }
}
