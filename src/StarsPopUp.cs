/*
 * Plays a staggered scale-in of three items and three arrows when the object starts. The static
 * create separately opens a MessagePopUp from the "StarsPopUp" prefab that calls onClose both on
 * close and on button click.
 */
using UnityEngine;

public class StarsPopUp : MonoBehaviour
{
	[HeaderAttribute("Components")]
	public UTweenable item1;

	public UTweenable item2;

	public UTweenable item3;

	public UTweenable arrow1;

	public UTweenable arrow2;

	public UTweenable arrow3;

	[SerializeField]
	private UTweenManager tween;

	private void Start()
	{
		// Each delay equals the sum of the earlier ScaleTo first arguments: 0.1, then 0.1+0.9=1.0,
		// then 1.7, 2.6 and 3.3. So with that argument as duration, each piece starts as the
		// previous one ends.
		item1.setScale(Vector2.zero);
		item2.setScale(Vector2.zero);
		item3.setScale(Vector2.zero);
		arrow1.setScale(Vector2.zero);
		arrow2.setScale(Vector2.zero);
		arrow3.setScale(Vector2.zero);
		tween.runAction(item1, UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.1f, 1f)));
		tween.runAction(arrow1, UTweenAction.DelayTime(0.1f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.9f, 1f))));
		tween.runAction(item2, UTweenAction.DelayTime(1f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f))));
		tween.runAction(arrow2, UTweenAction.DelayTime(1.7f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.9f, 1f))));
		tween.runAction(item3, UTweenAction.DelayTime(2.6f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.7f, 1f))));
		tween.runAction(arrow3, UTweenAction.DelayTime(3.3f).then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.9f, 1f))));
	}

	public static void create(GameScene parent, CallbackVoid onClose, PopUp.Callback<MessagePopUp> callback = null)
	{
		MessagePopUp.Params parameters = new MessagePopUp.Params
		{
			onClose = delegate
			{
				onClose();
			},
			onButtonClick = delegate
			{
				onClose();
			}
		};
		MessagePopUp.createPopUp(parent, "StarsPopUp", parameters, callback);
	}
}
