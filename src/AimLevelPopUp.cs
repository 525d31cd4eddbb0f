/*
 * Shows a short level-goal or quit message with the level's collection icon, then closes itself.
 * createPopUp opens the prefab, runs init and only then hands the popup to the callback. init
 * picks the text from the status and from whether the level's tasks are multitask, and starts a
 * 2.2 second timer that calls close.
 */
using System.Collections;
using UnityEngine;

public class AimLevelPopUp : PopUp
{
	public enum Mode
	{
		OpenLevel = 0,
		Quit = 3,
		WinLevel = 4
	}

	public class Params
	{
		public readonly ILevelInfoExtra level;

		public readonly Mode status;

		public Params(ILevelInfoExtra level, Mode status)
		{
			this.level = level;
			this.status = status;
		}
	}

	[HeaderAttribute("AimLevelPopUp config")]
	public CandyLabel description;

	public UI2DSprite aimLevelIcon;

	private Params _params;

	private bool close_emited;

	private void init(Params args)
	{
		_params = args;
		string text = string.Empty;
		bool multitask = _params.level.levelInfo.tasks.multitask;
		// A status outside the three handled values leaves the description empty, while the icon
		// is still set.
		if (_params.status == Mode.Quit)
		{
			text = Translation._("You pressed the quit button");
		}
		else if (_params.status == Mode.WinLevel)
		{
			text = ((!multitask) ? Translation._("You have completed all orders!") : Translation._("The fox has run away!"));
		}
		else if (_params.status == Mode.OpenLevel)
		{
			text = ((!multitask) ? Translation._("You should feed all the animals!") : Translation._("You should drive the fox out from the farm!"));
		}
		description.text = text;
		aimLevelIcon.sprite2D = _params.level.getCollectionIcon();
		StartCoroutine(waitAndClose(2.2f));
	}

	private IEnumerator waitAndClose(float animation_time)
	{
		yield return new WaitForSeconds(animation_time);
		close();
	}

	private void close()
	{
		// The hideStarted check stops a timer that fires after hiding has begun from notifying or
		// hiding a second time.
		if (!hideStarted)
		{
			notifyOnClose();
			hide();
		}
	}

	private void notifyOnClose()
	{
		// close_emited lets signalOnClose fire at most once through this method.
		if (!close_emited)
		{
			close_emited = true;
			signalOnClose.Invoke();
		}
	}

	public static void createPopUp(GameScene parent, Params args, Callback<AimLevelPopUp> callback)
	{
		openPopUp<AimLevelPopUp>(parent, "AimLevelPopUp", delegate(AimLevelPopUp popup)
		{
			popup.init(args);
			callback(popup);
		});
	}
}
