/*
 * Animal house product config. It holds a sprite for each animal state plus a buy sprite,
 * DragonBones clips for the hungry, producing and finished states, and a food background sprite.
 */
using DragonBones.Unity;
using UnityEngine;

namespace Sources.Builder.Config.DeveloperTools
{
	public class AnimalHouseProductBarnProductConfig : BaseBarnProductConfig
	{
		[Header("Animal modes")]
		public Sprite animalHungry;
		public Sprite animalProducing;
		public Sprite animalFinished;
		public Sprite animalBuy;

		public DragonBonesClip animalHungryClip;
		public DragonBonesClip animalProducingClip;
		public DragonBonesClip animalFinishedClip;

		[Header("Backgrounds")]
		public Sprite foodToEat;
	}

}
