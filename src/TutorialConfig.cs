/*
 * Option holders read by Tutorial.createWithConfig and _create. A null tutorialArrow hides the
 * arrow, and a Default hintPosition leaves the text block where the prefab put it.
 */
using UnityEngine;

public class TutorialArrowConfig
{
	public float arrowAngle;
	public float arrowSize = 50f;
	public Vector2 arrowPosition = default(Vector2);
}

public class TutorialConfig
{
	public bool animateContinueButton;
	public bool flipTutorialImage;
	public bool skipOnBlackOverlayClick;
	public TutorialTextBlockDesign textBlockDesign;
	public TutorialArrowConfig tutorialArrow;
	public int additionalDepth;
	public TutorialHintPosition hintPosition = TutorialHintPosition.Default;
	public bool showSkip = true;
}
