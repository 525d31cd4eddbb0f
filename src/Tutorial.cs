/*
 * The component on each tutorial prefab instance. _create adds the prefab under a parent and
 * layers its content and optional dark overlay just above the parent's depth. It also forwards the
 * skip and continue buttons to the component's own signals and applies the position and flip
 * options from TutorialConfig. createWithConfig adds skip-button visibility and the arrow; the two
 * create overloads use a default config. hide fades the overlay and scales the content out, and
 * the object is destroyed when the content's tween finishes.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	private const float GirlY_Top = 322f;
	private const float GirlY_Center = -32f;
	private const float GirlY_Bottom = -200f;
	private const float GirlY_UpperEdge = 145f;

	/// <summary>
	/// Indexed by the integer value of TutorialHintPosition, so each non-Default value must fall in
	/// 0 to 3 and match the order Top, Center, Bottom, UpperEdge.
	/// </summary>
	private static readonly float[] GirlY = new float[] { GirlY_Top, GirlY_Center, GirlY_Bottom, GirlY_UpperEdge };

	public TutorialContent content;
	public TutorialOverlay overlay;
	public TableRenderer tableRenderer;

	[System.NonSerialized]
	public SignalVoid signalSkipTutorialClick = new SignalVoid();
	[System.NonSerialized]
	public SignalVoid signalContinueTutorialClick = new SignalVoid();

	public string tutorialText
	{
		set
		{
			content.girl.label.text = value;
		}
	}

	public void hide()
	{
		if (overlay != null)
		{
			overlay.hide();
		}
		// destroySelf runs only as the callback at the end of the content's scale-out tween, so
		// the object stays alive while it animates.
		content.hide(destroySelf);
	}

	private void destroySelf()
	{
		NGUITools.Destroy(gameObject);
	}

	private static Tutorial _create(GameObject parent, int parent_depth, GameObject tutorial_prefab, TutorialConfig config)
	{
		GameObject child = NGUITools.AddChild(parent, tutorial_prefab);
		Tutorial tutorial = child.GetComponent<Tutorial>();
		tutorial.content.textBlockDesign = config.textBlockDesign;
		// Content sits one level above the overlay, so the text block draws over the dimming. For
		// example, parent depth 10 gives overlay 15 and content 16.
		tutorial.content.setDepth(parent_depth + 6);
		tutorial.content.anchor.AttachTo(parent);
		if (tutorial.overlay != null)
		{
			tutorial.overlay.setDepth(parent_depth + 5);
			tutorial.overlay.anchor.AttachTo(parent);
		}

		CandyButton skipButton = tutorial.content.skipButton;
		if (skipButton != null)
		{
			ExtendUnityEvent.AddListener(skipButton.signalOnClick, tutorial.signalSkipTutorialClick);
		}

		CandyButton continueButton = tutorial.content.girl.continueButton;
		if (continueButton != null)
		{
			ExtendUnityEvent.AddListener(continueButton.signalOnClick, tutorial.signalContinueTutorialClick);
			if (config.skipOnBlackOverlayClick && tutorial.content != null)
			{
				GGButton overlayButton = tutorial.content.gameObject.AddComponent<GGButton>();
				// A click anywhere on the content raises the continue button's own click signal,
				// so it reaches the same listeners as the button.
				ExtendUnityEvent.AddListener(overlayButton.signalOnClick, continueButton.signalOnClick);
			}
			if (config.animateContinueButton)
			{
				NGUITools.AddMissingComponent<AnimationPulseBigSmall>(continueButton.gameObject);
			}
		}

		TutorialHintPosition hintPosition = config.hintPosition;
		if (hintPosition != TutorialHintPosition.Default)
		{
			float girlY = GirlY[(int)hintPosition];
			// Moves the girl prefab's parent on y only; x and z keep their prefab values.
			Transform girlTransform = tutorial.content.girlPrefab.parent.transform;
			Vector3 localPosition = girlTransform.localPosition;
			localPosition.y = girlY;
			girlTransform.localPosition = localPosition;
		}

		if (config.flipTutorialImage)
		{
			TutorialGirl girl = tutorial.content.girl;
			if (girl != null && girl.heroSprite != null)
			{
				// Toggles the horizontal flip and keeps the vertical one: Both and Vertically
				// swap, Horizontally becomes Nothing, and any other value becomes Horizontally.
				if (girl.heroSprite.flip == UIBasicSprite.Flip.Both)
				{
					girl.heroSprite.flip = UIBasicSprite.Flip.Vertically;
				}
				else if (girl.heroSprite.flip == UIBasicSprite.Flip.Vertically)
				{
					girl.heroSprite.flip = UIBasicSprite.Flip.Both;
				}
				else if (girl.heroSprite.flip == UIBasicSprite.Flip.Horizontally)
				{
					girl.heroSprite.flip = UIBasicSprite.Flip.Nothing;
				}
				else
				{
					girl.heroSprite.flip = UIBasicSprite.Flip.Horizontally;
				}
			}
		}
		return tutorial;
	}

	public static Tutorial createWithConfig(ISceneLayer scene, GameObject prefab, TutorialConfig config)
	{
		// additionalDepth raises both layers. For example, scene depth 10 with additionalDepth 2
		// gives overlay 17 and content 18.
		Tutorial tutorial = _create(scene.gameObject, scene.myDepth + config.additionalDepth, prefab, config);
		if (!config.showSkip && tutorial.content.skipButton != null)
		{
			// Hidden after _create, so the skip button's click forwarding is still wired.
			tutorial.content.skipButton.gameObject.SetActive(false);
		}
		if (config.tutorialArrow != null)
		{
			// TutorialContent.Start applies showTutorialArrow, so it has to be set before the
			// content starts.
			tutorial.content.showTutorialArrow = true;
			tutorial.content.positionTutorialArrow(config.tutorialArrow.arrowPosition, config.tutorialArrow.arrowAngle, config.tutorialArrow.arrowSize);
		}
		else
		{
			tutorial.content.showTutorialArrow = false;
		}
		return tutorial;
	}

	public static Tutorial create(GameScene scene, GameObject tutorial_prefab)
	{
		TutorialConfig config = new TutorialConfig();
		return _create(scene.gameObject, scene.myDepth, tutorial_prefab, config);
	}

	public static Tutorial create(PopUp popup, GameObject tutorial_prefab)
	{
		TutorialConfig config = new TutorialConfig();
		return _create(popup.gameObject, popup.myDepth, tutorial_prefab, config);
	}
}
