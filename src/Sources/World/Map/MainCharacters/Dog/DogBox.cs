/*
 * Component on the gift box prefab that plays its "Open" animator state on request.
 */
using UnityEngine;
using Sources.World.Map.Isometry;

namespace Sources.World.Map.MainCharacters.Dog{
	public class DogBox : MonoBehaviour {
		public Animator boxAnimator;
		public IsoTransform3D isoTr;

		public void startAnimation()
		{
			boxAnimator.Play("Open");
		}
	}
}
