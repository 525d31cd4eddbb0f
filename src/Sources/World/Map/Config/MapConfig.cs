/*
 * Keeps map-wide asset lookups in a singleton that lasts across scene loads. Only the first
 * MapConfig to run Awake becomes Instance, but each one runs init on itself. init runs once per
 * instance: it loads every ConfigViewer's dictionary from its prefab and copies heroes and
 * objectsPrefab from a MapConfig_Heroes component on the same GameObject. builderConfig fetches
 * BuilderConfig on first access and caches it.
 */
using System.Collections.Generic;
using DragonBones.Unity;
using Sources.Builder.Config;
using Sources.DeveloperTools;
using Sources.World.Tasks;
using MireRa.DeveloperTools.CustomDictionaries;
using UnityEngine;

namespace Sources.World.Map.Config
{
	public class MapConfig : MonoBehaviour
	{
		#region ConfigViewer
		/// <summary>
		/// Wraps a prefab that carries a dictionary builder component; the closed subclasses below
		/// fix the type parameters for sprites, audio clips, game objects and DragonBones files.
		/// </summary>
		public class ConfigViewer<PrefabType, DictionaryType, ValueType> where PrefabType : PrefabDictionaryBuilder<DictionaryType, ValueType> where DictionaryType : PrefabDictionary<string, ValueType>
		{
			public GameObject prefab;
			public ValueType defaultValue;

			private Dictionary<string, ValueType> dic;

			/// <summary>
			/// load must run first, or dic is null. The key is checked for null first because
			/// Dictionary.ContainsKey throws on a null key; null and unknown keys both return
			/// defaultValue.
			/// </summary>
			public ValueType getValue(string key)
			{
				if(key == null)
				{
					return defaultValue;
				}
				if(dic.ContainsKey(key))
				{
					return dic[key];
				}
				return defaultValue;
			}

			public void load()
			{
				PrefabType builder = prefab.GetComponent<PrefabType>();
				// A prefab without the expected builder logs an error and gets an empty
				// dictionary, so every lookup returns defaultValue.
				if (builder == null)
				{
					dic = new Dictionary<string, ValueType>();
					Debug.LogError("Wrong dictionary type MapConfig");
				}
				else
				{
					dic = builder.dictionary.dictionary;
				}
			}
		}

		[System.Serializable]
		public class ConfigAudioClip : ConfigViewer<PrefabDictionaryBuilder_AudioClip, PrefabDictionaryAudioClip, AudioClip>
		{

		}

		[System.Serializable]
		public class ConfigGameObject : ConfigViewer<PrefabDictionaryBuilder_GameObject, PrefabDictionaryGameObject, GameObject>
		{

		}

		[System.Serializable]
		public class ConfigSprite : ConfigViewer<PrefabDictionaryBuilder_Sprite, PrefabDictionarySprite, Sprite>
		{
		
		}

		[System.Serializable]
		public class ConfigDragonBones : ConfigViewer<global::Sources.DeveloperTools.PrefabDictionaryDragonBonesFile.PrefabDictionaryBuilder_DragonBonesFile, global::Sources.DeveloperTools.PrefabDictionaryDragonBonesFile.PrefabDictionaryDragonBonesFile, DragonBonesFile>
		{

		}

		#endregion

		[SerializeField]
		private GameObject builderConfigGameObject;
		private BuilderConfig builderConfigComponent;

		//clicks
		public ConfigSprite tasks = new ConfigSprite();
		public ConfigAudioClip clickSounds = new ConfigAudioClip();
		public ConfigGameObject particleSystems = new ConfigGameObject();

		//sprite
		public ConfigSprite mapSprites = new ConfigSprite();
		public ConfigDragonBones mapAnimations = new ConfigDragonBones();

		[System.NonSerialized]
		public PrefabDictionaryGameObject heroes;
		[System.NonSerialized]
		public PrefabDictionaryGameObject objectsPrefab;

		public static MapConfig Instance;

		private bool inited = false;

		public BuilderConfig builderConfig {
			get
			{
				if(builderConfigComponent == null)
				{
					builderConfigComponent = builderConfigGameObject.GetComponent<BuilderConfig>();
				}
				return builderConfigComponent;
			}
		}

		void Awake()
		{
			if(Instance == null)
			{
				Instance = this;
				DontDestroyOnLoad(this);
			}
			init();
		}

		public void init()
		{
			if(!inited)
			{
				inited = true;
				clickSounds.load();
				particleSystems.load();
				mapSprites.load();
				tasks.load();
				mapAnimations.load();

				// Values already assigned are kept; otherwise a MapConfig_Heroes component must be
				// on the same GameObject.
				if(heroes == null)
				{
					heroes = GetComponent<MapConfig_Heroes>().heroes;
				}

				if(objectsPrefab == null)
				{
					objectsPrefab = GetComponent<MapConfig_Heroes>().objectsPrefab;
				}
			}
		}

		/// <summary>
		/// A null, empty or unknown name returns null.
		/// </summary>
		public GameObject getObjectPrefab(string name)
		{
			GameObject gameObject = null;
			if (!string.IsNullOrEmpty(name))
			{
				objectsPrefab.dictionary.TryGetValue(name, out gameObject);
			}
			return gameObject;
		}
	}
}
