/*
 * Dimming layer behind tutorial content. On Start it reads the node's authored alpha, sets it to
 * zero and fades back to it; hide fades it to zero.
 */
using UnityEngine;

public class TutorialOverlay : MonoBehaviour
{
	public UTweenable node;
	public AnchorFullScreen anchor;

	private UTweenManager _tween;
	/// <summary>
	/// Start replaces this with the node's own alpha when node is set.
	/// </summary>
	private float targetAlpha = 0.8f;

	private UTweenManager tween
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

	public UIPanel uipanel
	{
		get
		{
			return GetComponent<UIPanel>();
		}
	}

	public void setDepth(int depth)
	{
		uipanel.depth = depth;
	}

	public void hide()
	{
		tween.runAction(node, UTweenAction.FadeToWidget(0.15f, 0f), 0);
	}

	private void Start()
	{
		if (node != null)
		{
			targetAlpha = node.getAlphaWidget();
			node.setAlphaWidget(0f);
			tween.runAction(node, UTweenAction.FadeToWidget(0.15f, targetAlpha), 0);
		}
	}
}
