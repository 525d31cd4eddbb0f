/*
 * Lets Unity save string-keyed dictionaries of audio clips, game objects, sprites or ints by
 * mirroring each dictionary into parallel key and value lists around serialization. Concrete
 * subclasses fix the type arguments, and a builder component holds one such dictionary and exposes
 * its keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace MireRa.DeveloperTools.CustomDictionaries
{
	[System.Serializable]
	public class PrefabDictionaryAudioClip : PrefabDictionary<string, AudioClip>
	{
	}
	[System.Serializable]
	public class PrefabDictionaryGameObject : PrefabDictionary<string, GameObject>
	{
	}
	[System.Serializable]
	public class PrefabDictionarySprite : PrefabDictionary<string, Sprite>
	{
	}
	[System.Serializable]
	public class DictionaryStringInt : PrefabDictionary<string, int>
	{
	}
	
	
	[System.Serializable]
	public class PrefabDictionary<TKey, TValue> : ISerializationCallbackReceiver
	{
		/// <summary>
		/// This is the runtime view and is not saved; only the two lists below are written, and
		/// they are rebuilt from it on each save.
		/// </summary>
		[NonSerialized]
		public Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        [SerializeField]
        private List<TKey> keys = new List<TKey>();

        [SerializeField]
        private List<TValue> values = new List<TValue>();

        /// <summary>
        /// Rewrites both lists in dictionary enumeration order, so keys[i] always pairs with
        /// values[i].
        /// </summary>
        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (var kvp in dictionary)
            {
                keys.Add(kvp.Key);
                values.Add(kvp.Value);
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from the lists: mismatched counts throw, and a duplicate key
        /// makes Dictionary.Add throw an ArgumentException.
        /// </summary>
        public void OnAfterDeserialize()
        {
            dictionary.Clear();

            if (keys.Count != values.Count)
                throw new Exception("there are --- keys and --- values after deserialization. Make sure that both key and value types are serializable.");

            for (int i = 0; i < keys.Count; i++){
                dictionary.Add(keys[i], values[i]);
            }
        }
	}
	
	[System.Serializable]
	public class PrefabDictionaryBuilder<T, ValueType> : MonoBehaviour, IPrefabDictionaryBuilder
		where T : PrefabDictionary<string, ValueType>
	{
		[SerializeField] public T dictionary;
		
		/// <summary>
		/// Returns the live key collection of the held dictionary, not a copy of it.
		/// </summary>
		public IEnumerable<string> getKeys()
		{
			return dictionary.dictionary.Keys;
		}
	}
	
	/// <summary>
	/// A field-only attribute that carries one name string.
	/// </summary>
	[System.AttributeUsage(AttributeTargets.Field)]
	public class PrefabName : System.Attribute
	{
		public readonly string prefabName;
		
		public PrefabName(string prefabName)
		{
			this.prefabName = prefabName;
		}
	}
	
	[System.Serializable]
	public class PrefabDictionaryBuilder_AudioClip : PrefabDictionaryBuilder<PrefabDictionaryAudioClip, AudioClip>
	{
	}

	[System.Serializable]
	public class PrefabDictionaryBuilder_GameObject : PrefabDictionaryBuilder<PrefabDictionaryGameObject, GameObject>
	{
	}

	[System.Serializable]
	public class PrefabDictionaryBuilder_Sprite : PrefabDictionaryBuilder<PrefabDictionarySprite, Sprite>
	{
	}
	
	[System.Serializable]
	public class PrefabDictionaryPicker
	{
		public string ID;
	}
}
