/*
 * Lets the sound play only while a float Animator parameter is on one side of a threshold, by
 * overriding the base class's play check.
 */
using UnityEngine;

namespace Sources.World.Map.MainCharacters
{
    public class AnimationStartSoundParameter : AnimationStartSound
    {
		public enum Comparison{
			Greater,
			Less
		}

		[Header("Parameter config")]
		public string parameterName = "WalkSpeed";
		public float parameterValue = 0.2f;
		public Comparison comparison;

		private Animator lastAnimator;

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Set before the base call, because base entry already runs the first play check,
			// which reads lastAnimator.
			lastAnimator = animator;

			base.OnStateEnter(animator, stateInfo, layerIndex);
        }

		protected override bool canPlaySound()
		{
			float current = lastAnimator.GetFloat(parameterName);

			// Both comparisons include equality: with the default 0.2 and Less, a WalkSpeed of
			// exactly 0.2 still allows the sound.
			if(comparison == Comparison.Less){
				return current <= parameterValue;
			}else{
				return current >= parameterValue;
			}
		}
    }
}
