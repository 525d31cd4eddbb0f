/*
 * Inspector-set assets for the core match-3 animations, grouped by header. They cover sounds for
 * falling, swiping and shuffling, the coin, beam and table-direction clips, and the shuffle title
 * sprite. getDragonBonesClips builds a new list of the four DragonBones clips on each call,
 * leaving the sprite and sounds out.
 */
using System.Collections.Generic;
using DragonBones.Unity;
using UnityEngine;

namespace Sources.common.gameLevel.Animation
{
    public class CoreShuffleMatch3Prefab : FeaturePrefabBase
    {
        [Header("FallDown")] public AudioClip Sound_FallHit;

        [Header("Swipe")] public AudioClip Sound_SwipeIn;

        public AudioClip Sound_SwipeOut;

        [Header("Score")] public DragonBonesClip coinsRotation;

        [Header("Shuffle")] public Sprite ShuffleTitle;

        public AudioClip Sound_Shuffle;

        [Header("Shine")] public DragonBonesClip beamOfLight;

        public DragonBonesClip beamOfLightDetonation;
        public AudioClip beamCreated;

        [Header("TableDirection")] public DragonBonesClip tableDirection;

        public override List<DragonBonesClip> getDragonBonesClips()
        {
            var list = new List<DragonBonesClip>
            {
                coinsRotation,
                beamOfLight,
                beamOfLightDetonation,
                tableDirection
            };
            return list;
        }
    }
}
