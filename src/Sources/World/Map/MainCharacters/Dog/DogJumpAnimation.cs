/*
 * Moves a hero through a short jump for a set time, and then removes itself. startAnimation
 * records the start, a point 0.7 units ahead along the hero's facing and a peak 0.6 higher. Update
 * then places the hero along that path every frame.
 */
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Dog{
	public class DogJumpAnimation : MonoBehaviour {
		private readonly Vector3 INITIAL_FACE_DIRECTION = new Vector3(0, 0, 1);

		private float timePassed;
		private float duration;
		private float initialY;
		private float targetY;
		private Vector3 initialPosition;
		private Vector3 targetPosition;
		private Hero3D hero;
		private const float JUMP_DISTANCE = 0.7f;
		private const float JUMP_HEIGHT = 0.6f;

		public void startAnimation(Hero3D newHero, float newDuration)
		{
			hero = newHero;
			duration = newDuration;

			Vector3 initialPosition = newHero.walkContorller.isoTr.Position;
			this.initialPosition = initialPosition;
			// Turns the default forward axis (0, 0, 1) by the hero's rotation in degrees around
			// the up axis to get the facing direction; y is then zeroed so the jump moves only
			// across the ground.
			Vector3 rotatedAxis = Quaternion.AngleAxis(hero.walkContorller.isoTr.Rotation, Vector3.up) * INITIAL_FACE_DIRECTION;

			rotatedAxis.y = 0;
			this.targetPosition = this.initialPosition + rotatedAxis.normalized * JUMP_DISTANCE;

			initialY = this.initialPosition.y;
			targetY = initialY + JUMP_HEIGHT;
		}

		private void Update()
		{
			timePassed += Time.deltaTime;

			// A destroyed hero or the end of the jump removes only this component; the hero keeps
			// its last position.
			if(hero == null || timePassed >= duration){
				Destroy(this);
			}else{
	            float passedPart = timePassed / duration;

				// For the first 30% of the time the hero rises straight up from the start to the
				// peak.
				if(passedPart <= 0.3f){
					float tmpPart = passedPart / 0.3f;
					float y = Mathf.Lerp(initialY, targetY, tmpPart);

					Vector3 pos = initialPosition;
					pos.y = y;

					hero.walkContorller.isoTr.Position = pos;
				}else{
					// Over the rest the hero moves forward and falls: at passedPart 0.65, (0.65 -
					// 0.3) / 0.7 gives 0.5, so it is halfway to the target point and halfway back
					// down.
					float tmpPart = (passedPart - 0.3f) / JUMP_DISTANCE;

					Vector3 pos = Vector3.Lerp(initialPosition, targetPosition, tmpPart);
					float y = Mathf.Lerp(targetY, initialY, tmpPart);

					pos.y = y;

					hero.walkContorller.isoTr.Position = pos;
				}
			}
		}
	}
}
