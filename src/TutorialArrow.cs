/*
 * Animated pointer arrow. The rotate child holds the angle, and the move child is sized to match
 * it on Start and then slides back and forth forever by animateAmplitude of its width.
 * ExecuteInEditMode makes Start and the rotation run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TutorialArrow : MonoBehaviour
{
	public UTweenManager tween;
	public UTweenable rotate;
	public UTweenable move;
	public bool disableAnimation;
	[SerializeField]
	private float angle;
	private UIWidget _moveWidget;
	public float animateAmplitude = 0.1f;

	private UIWidget moveWidget
	{
		get
		{
			if (_moveWidget == null)
			{
				// Looked up once and then cached.
				_moveWidget = move.GetComponent<UIWidget>();
			}
			return _moveWidget;
		}
	}

	private void fitSize()
	{
		UIWidget target = moveWidget;
		UIWidget source = rotate.GetComponent<UIWidget>();
		target.width = source.width;
		target.height = source.height;
	}

	private void Start()
	{
		fitSize();
		if (!disableAnimation)
		{
			// For example, width 100 with amplitude 0.1 gives an offset of (10, 0); the move node
			// alternates between that offset and the origin.
			Vector2 offset = new Vector2(moveWidget.width * animateAmplitude, 0f);
			UTweenAction action = UTweenAction.RepeatForever(UTweenAction.MoveTo(0.8f, offset).then(UTweenAction.MoveTo(0.8f, new Vector2(0f, 0f))));
			tween.runAction(move, action, 0);
		}
		rotate.setRotation(angle);
	}

	public void setAngle(float newAngle)
	{
		angle = newAngle;
		rotate.setRotation(angle);
	}
}
