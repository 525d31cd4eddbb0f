/*
 * The text and skip part of a tutorial. The girl text block and the skip button are built lazily
 * from child prefabs, and textBlockDesign picks the girl variant on first access. Start scales the
 * skip button in and shows or hides the arrow. hide scales the girl and the skip button out and
 * calls back when the skip tween ends. Tweens run on the assigned manager, or on the girl's if
 * none is assigned.
 */
using UnityEngine;

public class TutorialContent : MonoBehaviour
{
	public AnchorFullScreen anchor;
	public ChildPrefab skipPrefab;
	public ChildPrefab girlPrefab;
	public bool showTutorialArrow;
	public UIWidget tutorialArrow;
	public ChildPrefab girlNoContinuePrefab;
	public ChildPrefab girlRightPrefab;
	public ChildPrefab girlRightNoContinuePrefab;
	public UTweenManager tween;
	[System.NonSerialized]
	public TutorialTextBlockDesign textBlockDesign;

	private TutorialGirl _girl;
	private CandyButton _skipButton;
	private UTweenable _skip_node;

	public CandyButton skipButton
	{
		get
		{
			if (_skipButton == null)
			{
				_skipButton = skipPrefab.create<CandyButton>();
			}
			return _skipButton;
		}
	}

	/// <summary>
	/// Falls back to girlPrefab when the design has no valid matching prefab. For example,
	/// NoContinueButtonRight without a valid girlRightNoContinuePrefab uses girlPrefab.
	/// </summary>
	private ChildPrefab getGirlPrefab(TutorialTextBlockDesign design)
	{
		ChildPrefab prefab = girlPrefab;
		if (design == TutorialTextBlockDesign.NoContinueButton && ChildPrefab.isValid(girlNoContinuePrefab))
		{
			prefab = girlNoContinuePrefab;
		}
		if (design == TutorialTextBlockDesign.NoContinueButtonRight && ChildPrefab.isValid(girlRightNoContinuePrefab))
		{
			prefab = girlRightNoContinuePrefab;
		}
		if (design == TutorialTextBlockDesign.WithContinueButtonRight && ChildPrefab.isValid(girlRightPrefab))
		{
			prefab = girlRightPrefab;
		}
		return prefab;
	}

	public TutorialGirl girl
	{
		get
		{
			if (_girl == null)
			{
				ChildPrefab prefab = getGirlPrefab(textBlockDesign);
				_girl = prefab.create<TutorialGirl>();
			}
			return _girl;
		}
	}

	public UTweenable skipNode
	{
		get
		{
			if (_skip_node == null)
			{
				_skip_node = NGUITools.AddMissingComponent<UTweenable>(skipButton.gameObject);
			}
			return _skip_node;
		}
	}

	public void setDepth(int depth)
	{
		GetComponent<UIPanel>().depth = depth;
	}

	public void hide(CallbackVoid callback)
	{
		// The girl's scale-out gets no callback; the callback runs only when the skip node's tween
		// finishes.
		girl.hide(null);
		getTween().runAction(skipNode, UTweenAction.ScaleTo(0.2f, 0f).then(UTweenAction.CallFunc(callback)), 0);
	}

	public void positionTutorialArrow(Vector2 postion, float angle, float size)
	{
		if (tutorialArrow != null)
		{
			Vector3 localPosition = tutorialArrow.transform.localPosition;
			localPosition.x = postion.x;
			localPosition.y = postion.y;
			tutorialArrow.transform.localPosition = localPosition;
			// The size sets only the height and leaves the width as it was.
			tutorialArrow.height = Mathf.RoundToInt(size);
			setTutorialArrowAngle(angle);
		}
	}

	public void setTutorialArrowAngle(float angle)
	{
		if (tutorialArrow != null)
		{
			TutorialArrow arrow = tutorialArrow.gameObject.GetComponent<TutorialArrow>();
			arrow.setAngle(angle);
		}
	}

	private UTweenManager getTween()
	{
		if (tween != null)
		{
			return tween;
		}
		return girl.tween;
	}

	private void Start()
	{
		UTweenable node = skipNode;
		// Starts at 2% scale so the ease-out-back tween grows it to full size with a slight
		// overshoot.
		node.setScale(new Vector2(0.02f, 0.02f));
		getTween().runAction(node, UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f)), 0);
		if (tutorialArrow != null)
		{
			tutorialArrow.gameObject.SetActive(showTutorialArrow);
		}
	}
}
