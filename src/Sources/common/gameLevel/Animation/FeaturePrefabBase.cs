/*
 * Base component that returns null for its DragonBones clip list; subclasses override
 * getDragonBonesClips to supply clips.
 */
using System.Collections.Generic;
using DragonBones.Unity;
using UnityEngine;

namespace Sources.common.gameLevel.Animation
{
	public class FeaturePrefabBase : MonoBehaviour
	{
		public virtual List<DragonBonesClip> getDragonBonesClips()
		{
			return null;
		}
	}
}
