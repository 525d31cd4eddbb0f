/*
 * Converts AnimationData into fields Unity can serialize, and back. read packs the five unsigned
 * counters into an array by named index, the three floats into a Vector3, each TimelineData into a
 * Vector3Int, and every timeline dictionary into a list of key-plus-array entries. getData
 * reverses each step into a new AnimationData, so both directions must use the same indices and
 * packing order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using DragonBones;

namespace DragonBones.Unity.Parsers
{
	/// <summary>
	/// This class is equal <see cref="DragonBones.AnimationData"/>,but every field is basic type,can be Serialized by Unity3D
	/// </summary>
	[Serializable]
	class AnimationDataUnity
	{
		[SerializeField]
		private string name;

		/// <summary>
		/// Set only when an action timeline exists, since a Vector3Int field cannot hold null.
		/// </summary>
		[SerializeField]
		private bool hasActionTimeline;

		[SerializeField]
		private Vector3Int actionTimeline;

		[SerializeField]
		private bool hasZOrderTimeline;

		[SerializeField]
		private Vector3Int zOrderTimeline;

		[SerializeField]
		private List<DicTimelineDataUnity> boneTimelines = new List<DicTimelineDataUnity>();

		[SerializeField]
		private List<DicTimelineDataUnity> slotTimelines = new List<DicTimelineDataUnity>();

		[SerializeField]
		private List<DicTimelineDataUnity> constraintTimelines = new List<DicTimelineDataUnity>();

		[SerializeField]
		/// <summary>
		/// float [0] = duration;
		/// float [1] = scale;
		/// float [2] = fadeInTime;
		/// </summary>
		private Vector3 floatValues;

		/// <summary>
		/// Five slots, one per UINT_ index below; read and getData share those indices.
		/// </summary>
		[SerializeField]
		private uint[] uintValue = new uint[5];

		const int UINT_frameIntOffset = 0;
		const int UINT_frameFloatOffset = 1;
		const int UINT_frameOffset = 2;
		const int UINT_frameCount = 3;
		const int UINT_playTimes = 4;


		[System.Serializable]
		class DicTimelineDataUnity
		{
			[SerializeField]
			public string key;
			[SerializeField]
			public Vector3Int[] list;

		}
		/// <summary>
		/// Packs frameIndicesOffset, offset and type into x, y and z. An offset above int.MaxValue
		/// turns negative under the default unchecked cast, and restoreTimelineData's cast back
		/// yields the same uint.
		/// </summary>
		static Vector3Int getTimlineData(TimelineData data)
		{
			return new Vector3Int { x = data.frameIndicesOffset, y = (int)data.offset, z= (int)data.type };
		}


		/// <summary>
		/// Inverse of the packing; builds a fresh TimelineData each time.
		/// </summary>
		static TimelineData restoreTimelineData(Vector3Int vec)
		{
			return new TimelineData { frameIndicesOffset = vec.x, offset = (uint)vec.y, type = (TimelineType)vec .z};
		}

		static DicTimelineDataUnity getTimlineData(string key ,List<TimelineData> dataArr)
		{
			DicTimelineDataUnity data = new DicTimelineDataUnity();
			data.key = key;
			data.list = new Vector3Int[dataArr.Count];
			for(int i = 0; i < dataArr.Count; i++)
			{
				data.list[i] = getTimlineData(dataArr[i]);
			}
			return data;
		}

		/// <summary>
		/// Entry order follows the dictionary's enumeration; the restored dictionary does not
		/// depend on it.
		/// </summary>
		static List<DicTimelineDataUnity> getTimelineDataList(Dictionary<string, List<TimelineData>> dic)
		{
			List<DicTimelineDataUnity> dataUnitys = new List<DicTimelineDataUnity>();
			foreach(KeyValuePair<string, List<TimelineData>> kv2 in dic)
			{
				string key = kv2.Key;
				List <TimelineData> list = kv2.Value;
				dataUnitys.Add(getTimlineData(key, list));
			}
			return dataUnitys;

		}

		/// <summary>
		/// If a key appears twice in the list, the later entry wins.
		/// </summary>
		static void readDictionary(out Dictionary<string, List<TimelineData>> result, List<DicTimelineDataUnity> list)
		{
			result = new Dictionary<string, List<TimelineData>>(list.Count);
			foreach(DicTimelineDataUnity data in list)
			{
				int len = data.list.Length;
				// A list created with capacity len still has Count 0, and the indexed writes below
				// need Count to reach len first.
				List<TimelineData> value = new List<TimelineData>(len);

				GlobalListExtensions.ResizeList(value, len);
				for(int i = 0; i < len; i++)
				{
					value[i] = restoreTimelineData(data.list[i]);
				}

				result[data.key] = value;
			}
		}

		
		public AnimationData getData()
		{
			AnimationData animation = new AnimationData();
			animation.name = name;
			animation.frameIntOffset = uintValue[UINT_frameIntOffset];
			animation.frameFloatOffset = uintValue[UINT_frameFloatOffset];
			animation.frameOffset = uintValue[UINT_frameOffset];
			animation.frameCount = uintValue[UINT_frameCount];
			animation.playTimes = uintValue[UINT_playTimes];

			animation.duration = floatValues.x;
			animation.scale = floatValues.y;
			animation.fadeInTime = floatValues.z;

			// Without the flag, the timeline field keeps whatever the new AnimationData set.
			if (hasActionTimeline)
			{
				animation.actionTimeline = restoreTimelineData(actionTimeline);
			}
			if (hasZOrderTimeline)
			{
				animation.zOrderTimeline = restoreTimelineData(zOrderTimeline);
			}

			readDictionary(out animation.boneTimelines, boneTimelines);
			readDictionary(out animation.constraintTimelines, constraintTimelines);
			readDictionary(out animation.slotTimelines, slotTimelines);

			return animation;
		}
		/// <summary>
		/// A null action or z-order timeline leaves its flag false; the three timeline dictionaries
		/// are enumerated directly.
		/// </summary>
		public static AnimationDataUnity read(AnimationData animation)
		{
			AnimationDataUnity ret = new AnimationDataUnity();
			ret.name = animation.name;
			ret.uintValue[UINT_frameIntOffset] = animation.frameIntOffset;
			ret.uintValue[UINT_frameFloatOffset] = animation.frameFloatOffset;
			ret.uintValue[UINT_frameOffset] = animation.frameOffset;
			ret.uintValue[UINT_frameCount] = animation.frameCount;
			ret.uintValue[UINT_playTimes] = animation.playTimes ;

			ret.floatValues.x = animation.duration;
			ret.floatValues.y = animation.scale;
			ret.floatValues.z = animation.fadeInTime;

			if (animation.actionTimeline != null)
			{
				ret.hasActionTimeline = true;
				ret.actionTimeline = getTimlineData(animation.actionTimeline);
			}
			if (animation.zOrderTimeline != null)
			{
				ret.hasZOrderTimeline = true;
				ret.zOrderTimeline = getTimlineData(animation.zOrderTimeline);

			}

			ret.boneTimelines = getTimelineDataList(animation.boneTimelines);
			ret.constraintTimelines = getTimelineDataList(animation.constraintTimelines);
			ret.slotTimelines = getTimelineDataList(animation.slotTimelines);
			return ret;
		}
	}
}
