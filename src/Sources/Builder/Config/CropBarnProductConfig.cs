/*
 * Crop product config that holds sprites for three grow stages, picked by the field's growing
 * phase.
 */
using Sources.Builder.Fields;
using UnityEngine;

namespace Sources.Builder.Config
{
	public class CropBarnProductConfig : BaseBarnProductConfig
	{
		[Header("Grow Stages")]
		public GrowStage growStage1;
		public GrowStage growStage2;
		public GrowStage growStage3;

		public GrowStage getGrowStageSprites(FieldGrowingPhase phase)
		{
			// Finished shows stage 3 and Medium shows stage 2; every other phase falls back to
			// stage 1.
			if (phase == FieldGrowingPhase.Finished)
			{
				return growStage3;
			}
			else if (phase == FieldGrowingPhase.Medium)
			{
				return growStage2;
			}
			else
			{
				return growStage1;
			}
		}

		[System.Serializable]
		public class GrowStage
		{
			public Sprite productSprite;
			public Sprite outline;
		}
	}
}
