/*
 * Serialized hero and object prefab dictionaries that MapConfig.init reads from the same
 * GameObject.
 */
using Sources.World.Tasks;
using MireRa.DeveloperTools.CustomDictionaries;
using UnityEngine;

namespace Sources.World.Map.Config
{
	public class MapConfig_Heroes : MonoBehaviour
	{
		public PrefabDictionaryGameObject heroes;
		public PrefabDictionaryGameObject objectsPrefab;
	}
}
