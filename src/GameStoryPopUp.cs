/*
 * Plays a story intro whose parts fade in one at a time, then closes. A part that has been shown
 * is set to null in introParts, so getIndex, the first non-null slot, marks both progress and the
 * next part. Timers and taps share that marker, and each timer checks it before acting so a stale
 * timer does nothing. A skip button closes the popup at any point.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameStoryPopUp : PopUp
{
	[HeaderAttribute("Components")]
	public List<UTweenable> introParts;

	[SerializeField]
	private UTweenManager tween;

	public GGButton introButton;

	public ChildPrefab skipPrefab;

	private CandyButton skipButtonNotProperty;

	private UTweenable skipNodeNotProperty;

	private const float STARTING_DELAY = 0.1f;

	private const float ONE_DURATION = 0.3f;

	private const float ONE_DELAY = 1.2f;

	/// <summary>
	/// The skip button is created from skipPrefab on first access and cached; skipNode adds a
	/// UTweenable to it if one is missing.
	/// </summary>
	public CandyButton skipButton
	{
		get
		{
			if (skipButtonNotProperty == null)
			{
				skipButtonNotProperty = skipPrefab.create<CandyButton>();
			}
			return skipButtonNotProperty;
		}
	}

	public UTweenable skipNode
	{
		get
		{
			if (skipNodeNotProperty == null)
			{
				skipNodeNotProperty = skipButton.gameObject.AddMissingComponent<UTweenable>();
			}
			return skipNodeNotProperty;
		}
	}

	private void init()
	{
		hideAllIntros();
		showNextIntro(STARTING_DELAY);
		initClickAnywhere();
		initSkipButton();
	}

	private void hideAllIntros()
	{
		foreach (UTweenable introPart in introParts)
		{
			introPart.setAlphaWidget(0f);
		}
	}

	/// <summary>
	/// Example with three parts: part 0 fades in after 0.1 s, then each next part 1.5 s after the
	/// previous one starts; once none remain, the popup closes 2.4 s later. If a tap moved the
	/// marker before the delay ended, currentIndex no longer matches and this call is dropped.
	/// </summary>
	private void showNextIntro(float delay)
	{
		int currentIndex = getIndex();
		tween.delayTime(delay, delegate
		{
			int index = getIndex();
			if (index == currentIndex)
			{
				if (index != -1 && introParts[index] != null)
				{
					tween.runAction(introParts[index], UTweenAction.FadeToWidget(ONE_DURATION, 1f));
					introParts[index] = null;
					showNextIntro(1.5f);
				}
				else
				{
					EachSecond.waitSecondsInObject(this, 2.4f, closeSelf);
				}
			}
		});
	}

	private void initClickAnywhere()
	{
		if ((bool)introButton)
		{
			// A tap shows the current part at full alpha with zero duration, marks it shown and
			// schedules the next after ONE_DELAY; with nothing left it closes at once.
			introButton.signalOnClick.AddListener(delegate
			{
				int index = getIndex();
				if (index != -1 && introParts[index] != null)
				{
					tween.runAction(introParts[index], UTweenAction.FadeToWidget(0f, 1f));
					introParts[index] = null;
					showNextIntro(ONE_DELAY);
				}
				else
				{
					closeSelf();
				}
			});
		}
	}

	private int getIndex()
	{
		for (int i = 0; i < introParts.Count; i++)
		{
			if (introParts[i] != null)
			{
				return i;
			}
		}
		return -1;
	}

	private void initSkipButton()
	{
		CandyButton candyButton = skipButton;
		candyButton.signalOnClick.AddListener(closeSelf);
		UTweenable uTweenable = skipNode;
		uTweenable.setScale(new Vector2(0.02f, 0.02f));
		tween.runAction(uTweenable, UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f)));
	}

	private void closeSelf()
	{
		if (!hideStarted)
		{
			hideInitiated();
		}
	}

	public static void create(GameScene parent, Callback<GameStoryPopUp> callback = null)
	{
		openPopUp<GameStoryPopUp>(parent, "GameStoryPopUp", delegate(GameStoryPopUp popup)
		{
			popup.init();
			if (callback != null)
			{
				callback(popup);
			}
		});
	}
}
