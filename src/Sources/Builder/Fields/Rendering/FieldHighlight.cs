/*
 * Loops this object's sprite alpha between 0.3 and 1, flipping direction at each bound, starting
 * from the alpha that Start caches.
 */
using UnityEngine;

namespace Sources.Builder.Fields.Rendering {
	public class FieldHighlight : MonoBehaviour {

		private SpriteRenderer highlight;
		private float opacity;


		private float multiplier = 1f;


		private const float FULL_OPACITY_DURATION = 0.5f;
		private const float MIN_OPACITY = 0.3f;



		private void Start() {
			highlight = GetComponent<SpriteRenderer>();
			if (highlight == null) {
				Destroy(this);
				return;
			}

			// Starting from the sprite's current alpha avoids a jump on the first frame.
			opacity = highlight.color.a;
		}


		private void setAlpha(float newAlpha) {
			var c = highlight.color;
			c.a = newAlpha;
			highlight.color = c;
		}

		private void Update() {
			// The rate is 2 per second, so a rise from 0.3 to 1 takes 0.35 s.
			opacity += multiplier * Time.deltaTime / FULL_OPACITY_DURATION;
			if (opacity >= 1f) {
				opacity = 1f;
				multiplier = -multiplier;
			} else if (opacity <= MIN_OPACITY) {
				opacity = MIN_OPACITY;
				multiplier = -multiplier;
			}
			setAlpha(opacity);
		}









	}
}
