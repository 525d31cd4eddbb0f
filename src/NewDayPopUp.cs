/*
 * Scales the new-day title in after 0.1 s and closes the popup 2.5 s after init unless hiding has
 * already started; create runs init before the optional callback.
 */
using UnityEngine;

public class NewDayPopUp : PopUp
{
	[HeaderAttribute("Components")]
	public UTweenable titleItem;

	[SerializeField]
	private UTweenManager tween;

	private void init()
	{
		titleItem.setScale(Vector2.zero);
		tween.runAction(titleItem, UTweenAction.DelayTime(0.1f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(1.4f, 1f))));
		EachSecond.waitSeconds(2.5f, closeSelf);
	}

	private void closeSelf()
	{
		if (!hideStarted)
		{
			hideInitiated();
		}
	}

	public static void create(GameScene parent, Callback<NewDayPopUp> callback = null)
	{
		openPopUp<NewDayPopUp>(parent, "NewDayPopUp", delegate(NewDayPopUp popup)
		{
			popup.init();
			if (callback != null)
			{
				callback(popup);
			}
		});
	}
}
