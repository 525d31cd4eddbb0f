/*
 * Shows the end-of-day bonus gift and plays the new-day sound. The gift is coins plus two boosters
 * with their amounts, revealed by staggered scale-in tweens. create opens the prefab and runs init
 * before calling the optional callback. The popup stays open until continue is pressed, which
 * starts hiding.
 */
using System.Collections.Generic;
using Sources.Economics;
using Sources.Economics.Boosters;
using Sources.Economics.Transactions;
using UnityEngine;

public class CompleteDayPopUp : PopUp
{
	public class Params
	{
		public BonusGift gift;
	}

	[HeaderAttribute("Components")]
	public CandyButton continueButton;

	public UTweenable titleItem;

	public UTweenable item1;

	public UTweenable item2;

	public UTweenable item3;

	public CandyLabel coinsQuantity;

	public UI2DSprite booster1;

	public CandyLabel booster1Quantity;

	public UI2DSprite booster2;

	public CandyLabel booster2Quantity;

	[SerializeField]
	private UTweenManager tween;

	public AudioClip soundNewDay;

	public List<Sprite> possibleBoosterSprites = new List<Sprite>();

	private void init(Params my_params)
	{
		// All four elements start at zero scale so the delayed tweens reveal them: the title from
		// 0.1 s, then the three items 0.7 s apart at 1.4, 2.1 and 2.8 s.
		item1.setScale(Vector2.zero);
		item2.setScale(Vector2.zero);
		item3.setScale(Vector2.zero);
		titleItem.setScale(Vector2.zero);
		tween.runAction(titleItem, UTweenAction.DelayTime(0.1f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(1.4f, 1f))));
		tween.runAction(item1, UTweenAction.DelayTime(1.4f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f))));
		tween.runAction(item2, UTweenAction.DelayTime(2.1f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f))));
		tween.runAction(item3, UTweenAction.DelayTime(2.8f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f))));
		// The gift must hold at least two booster entries. The first two keys, in the order the
		// collection yields them, fill the two slots. Each booster's int value indexes
		// possibleBoosterSprites, so that list needs an entry at every such value.
		List<Booster> list = new List<Booster>(my_params.gift.boosters.Keys);
		booster1.sprite2D = possibleBoosterSprites[(int)list[0]];
		booster1Quantity.text = "x" + my_params.gift.boosters[list[0]];
		booster2.sprite2D = possibleBoosterSprites[(int)list[1]];
		booster2Quantity.text = "x" + my_params.gift.boosters[list[1]];
		coinsQuantity.text = my_params.gift.coins.ToString();
		continueButton.signalOnClick.AddListener(onContinueButtonClick);
		SoundManager.playEffect(soundNewDay);
	}

	private void onContinueButtonClick()
	{
		hideInitiated();
	}

	public static void create(GameScene parent, Params my_params, Callback<CompleteDayPopUp> callback = null)
	{
		openPopUp<CompleteDayPopUp>(parent, "CompleteDayPopUp", delegate(CompleteDayPopUp popup)
		{
			popup.init(my_params);
			if (callback != null)
			{
				callback(popup);
			}
		});
	}
}
