/*
 * Maps barn product ids to their config prefabs. The mapping is set up as a serialized node list
 * and looked up through a dictionary that is built from that list on first use.
 */
using Sources.Builder.Config.DeveloperTools;
using UnityEngine;
using System.Collections.Generic;

namespace Sources.Builder.Config
{
	public class BarnProductConfig : MonoBehaviour
	{
		[SerializeField]
		public List<Node> nodes;

		private Dictionary<int, BaseBarnProductConfig> cacheData;

		public BaseBarnProductConfig getBarnProductConfig(int id)
		{
			if (cacheData == null)
			{
				updateCacheData();
			}

			BaseBarnProductConfig config;
			cacheData.TryGetValue(id, out config);

			return config;
		}

		public T getBarnProductConfig<T>(int id) where T : BaseBarnProductConfig
		{
			BaseBarnProductConfig productConfig = getBarnProductConfig(id);

			// Returns null when the id is unknown or when its config is not of type T.
			return productConfig as T;
		}

		void updateCacheData()
		{
			cacheData = new Dictionary<int, BaseBarnProductConfig>();
			foreach (Node node in nodes)
			{
				// Assigning by key means that a later node with a repeated id replaces the earlier
				// one.
				cacheData[node.id] = node.prefab;
			}
		}

		[System.Serializable]
		public class Node
		{
			public int id;
			public BaseBarnProductConfig prefab;
		}
	}

}
