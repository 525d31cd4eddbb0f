/*
 * Text block with a label, an optional continue button and a hero sprite. Its tween manager and
 * tweenable node are added to the same object on first use. It scales in on Start, and hide scales
 * it to zero and then runs the optional callback.
 */
using UnityEngine;

public class TutorialGirl : MonoBehaviour
{
	public UILabel label;
	public CandyButton continueButton;
	public UI2DSprite heroSprite;

	private UTweenManager _tween;
	private UTweenable _node;

	public UTweenManager tween
	{
		get
		{
			if (_tween == null)
			{
				_tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
			}
			return _tween;
		}
	}

	public UTweenable node
	{
		get
		{
			if (_node == null)
			{
				_node = NGUITools.AddMissingComponent<UTweenable>(gameObject);
			}
			return _node;
		}
	}

	public void hide(CallbackVoid callback = null)
	{
		UTweenAction action = UTweenAction.ScaleTo(0.15f, 0f);
		if (callback != null)
		{
			action = action.then(UTweenAction.CallFunc(callback));
		}
		tween.runAction(node, action, 0);
	}

	private void Start()
	{
		// Uses the same 2% start scale and easing as the skip button in TutorialContent, so both
		// appear the same way.
		node.setScale(new Vector2(0.02f, 0.02f));
		tween.runAction(node, UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f)), 0);
	}
}
