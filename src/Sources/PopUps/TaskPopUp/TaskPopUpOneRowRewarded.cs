/*
 * A rewarded-video row; the popup supplies tween and listens to buttonWatch, and the row fades in
 * over one second.
 */
using System;

namespace Sources.PopUps.TaskPopUp
{
	public class TaskPopUpOneRowRewarded : UnityEngine.MonoBehaviour
	{
		public GGButton buttonWatch;

		[NonSerialized] public UTweenManager tween;
		
		public UTweenable node;

		public void showArriveAnimation()
		{
			tween.stopAllActions(node);
			node.setAlphaWidget(0);
			tween.runAction(node,
				UTweenAction.FadeToWidget(1, 1)
			);
		}
	}
}
