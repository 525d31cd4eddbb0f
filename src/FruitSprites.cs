/*
 * Holds the per-color fruit art, the shared special-effect clips and the audio for one feature,
 * and maps a Fruit to what should be drawn for it. getFruitSpriteName first picks a FruitDef by
 * color through getFruitColorSprites, then chooses a clip or sprite from the fruit's type and line
 * direction. getDragonBonesClips gathers the clips of every FruitDef and every shared clip field
 * into one list to satisfy the FeaturePrefabBase override. Colors for scoring come from a separate
 * list, ColorFruits, which is indexed by color number.
 */
using System.Collections.Generic;
using DragonBones.Unity;
using Sources.common.gameLevel.Animation;
using UnityEngine;

public class FruitSprites : FeaturePrefabBase
    {
        public List<FruitDef> fruitSprites;

        // SPRITES
        [Header("Detonations particles")]
        public Sprite ParticleBlink;

        public DragonBonesClip bombBlink;

        public DragonBonesClip stripeBlink;

        public DragonBonesClip stripedDetonationHorizontal;

        public DragonBonesClip stripedDetonationVertical;

        public DragonBonesClip bombBombDetonation;  

        public DragonBonesClip bombDetonation;

        public DragonBonesClip bombLineDetonationCenter;

        public DragonBonesClip bombLineDetonationLine;

        public DragonBonesClip superFruit;

        public DragonBonesClip superfruitRayCreate;

        public DragonBonesClip superfruitDisappear;

        public DragonBonesClip superfruitLoop;

        public DragonBonesClip superfruitRayDetonation;

        public DragonBonesClip superfruitDetonateNormalFruitFrontStart;

        public DragonBonesClip superfruitDetonateNormalFruitUnder;

        public DragonBonesClip superfruitDetonateNormalFruitEndFront;

        public DragonBonesClip superfruitDetonateNormalFruitEndBack;

        public DragonBonesClip showelBooster;

        public DragonBonesClip tractorBooster;

        public Sprite swipeSprite;

        // SOUND
        [Header("Audio")]
        public AudioClip Sound_DetonateSpecial_Explode;

        public AudioClip Sound_DetonateBomb;

        public AudioClip Sound_DetonateSpecial_Appear;

        public AudioClip Sound_DetonateSpecial_Ray;

        public AudioClip Sound_DetonateStripes;

        public AudioClip Sound_DetonateXFour;

        public AudioClip Sound_CreateStripes;

        public AudioClip Sound_CreateBomb;

        public AudioClip Sound_CreateSpecial;

        public AudioClip Sound_CreateXFour;

        public List<AudioClip> Sound_Pop;

        [Header("Colors")]
        public List<ScoreColor> ColorFruits;

        /// <summary>
        /// Uses the fruit's color directly as an index into ColorFruits, so list order must match
        /// color numbers. Negative or too-large colors return null, e.g. with three entries color 3
        /// gives null.
        /// </summary>
        public ScoreColor getFruitColor(Fruit f)
        {
            int color = f.color;

            if (color>=0 && color < ColorFruits.Count)
            {
                return ColorFruits[color];
            }
            else
            {
                return null;
            }
        }



        /**
         * Get fruit sprites due to its color
         */
        public FruitDef getFruitColorSprites (Fruit fruit) {
            int color = fruit.color;
            // Starts from the last entry, so a color with no matching FruitDef falls back to it.
            // An empty list throws here.
            FruitDef resultSpr = fruitSprites[fruitSprites.Count-1];
            // The loop never breaks, so if two FruitDefs share a color the later one wins.
            foreach (FruitDef spr in fruitSprites) {
                if (spr.color == color)
                    resultSpr = spr;
            }
            return resultSpr;
        }

        /**
         * Return sprite name relative to fruit graphics
         */
        public FeatureSprite getFruitSpriteName (Fruit fruit) {
            //get line direction
            int lineDirection = fruit.lineDirection;
            //get base type
            int base_type = fruit.type;

            FruitDef spriteBase = this.getFruitColorSprites(fruit);

            // Bomb is tested before line direction, so a bomb that also carries a line direction
            // still shows its bomb clip.
            if (base_type == StandartFruitType.Bomb) {
                return new FeatureSprite(spriteBase.bombIdle, null);
            }

            // Line direction is tested before the Super and XFour types, so a fruit of either type
            // with a horizontal or vertical direction is drawn as a striped fruit.
            if (lineDirection == StandartFruitLineDirection.Horizontal)
                return new FeatureSprite(spriteBase.lineHorizontalIdle, null);
            if (lineDirection == StandartFruitLineDirection.Vertical)
                return new FeatureSprite(spriteBase.lineVerticalIdle, null);

            if (base_type == StandartFruitType.Super) {
                // The super fruit uses one shared clip whatever its color, built with the
                // single-argument constructor unlike the other clips.
                return new FeatureSprite(superFruit);
            }

            if (base_type == StandartFruitType.XFour) {
                return new FeatureSprite(spriteBase.xFourIdle, null);
            }

            // Anything not matched above falls through to the color's static Normal sprite.
            return new FeatureSprite(spriteBase.Normal);
        }

        public override List<DragonBonesClip> getDragonBonesClips()
        {
            // Per-color clips come first, six per FruitDef, then the shared clips; unassigned
            // fields are added as null entries. The Normal sprite and swipeSprite are Sprites and
            // are not part of this list.
            List<DragonBonesClip> result = new List<DragonBonesClip>();
            foreach (FruitDef fruitDef in fruitSprites)
            {
                result.Add(fruitDef.bombIdle);
                result.Add(fruitDef.lineHorizontalIdle);
                result.Add(fruitDef.lineVerticalIdle);
                result.Add(fruitDef.xFourIdle);
                result.Add(fruitDef.xFourFly);
                result.Add(fruitDef.particleDetonation);
            }
            result.Add(bombBlink);
            result.Add(stripeBlink);
            result.Add(stripedDetonationHorizontal);
            result.Add(stripedDetonationVertical);
            result.Add(bombBombDetonation);
            result.Add(bombDetonation);
            result.Add(bombLineDetonationCenter);
            result.Add(bombLineDetonationLine);
            result.Add(superFruit);
            result.Add(superfruitRayCreate);
            result.Add(superfruitDisappear);
            result.Add(superfruitLoop);
            result.Add(superfruitRayDetonation);
            result.Add(superfruitDetonateNormalFruitFrontStart);
            result.Add(superfruitDetonateNormalFruitUnder);
            result.Add(superfruitDetonateNormalFruitEndFront);
            result.Add(superfruitDetonateNormalFruitEndBack);
            result.Add(showelBooster);
            result.Add(tractorBooster);
            return result;
        }

        /// <summary>
        /// Serializable so each color's art can be edited as a list entry; color is the value
        /// compared against Fruit.color.
        /// </summary>
        [System.Serializable]
        public class FruitDef
        {
            public int color;
            public Sprite Normal;
            public DragonBonesClip bombIdle;
            public DragonBonesClip lineHorizontalIdle;
            public DragonBonesClip lineVerticalIdle;
            public DragonBonesClip xFourIdle;
            public DragonBonesClip xFourFly;
            public DragonBonesClip particleDetonation;
        }
    }
