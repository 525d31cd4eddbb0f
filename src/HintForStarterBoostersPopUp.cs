/*
 * Suggests one booster before a hard level and reports the player's choice through signals carried
 * in Params. init must run in order. saveArgs stores the booster and the signals. initDesign uses
 * that booster for the icon and translated description. initWindowLogic forwards the popup's own
 * close signal and the use button to the stored signals.
 */
using Sources.Economics.Boosters;
using UnityEngine;

public class HintForStarterBoostersPopUp : PopUp
{
	public class Params
	{
		public Booster recommendedBooster;

		/// <summary>
		/// Both signals are created with the Params, so a caller can add listeners to them before
		/// passing it in.
		/// </summary>
		public readonly SignalVoid signalOnUseBooster = new SignalVoid();

		public readonly SignalVoid signalOnClose = new SignalVoid();
	}

	public UILabel hintLabel;

	public UILabel boosterInfoLabel;

	public UILabel buttonLabel;

	public GGButton useButton;

	public UI2DSprite boosterIcon;

	private SignalVoid signalOnUseBooster = new SignalVoid();

	private SignalVoid signalOnCloseFromArgs = new SignalVoid();

	private Booster booster;

	private void init(Params args)
	{
		saveArgs(args);
		initDesign();
		initWindowLogic();
	}

	private void saveArgs(Params args)
	{
		booster = args.recommendedBooster;
		signalOnUseBooster = args.signalOnUseBooster;
		signalOnCloseFromArgs = args.signalOnClose;
	}

	private void initDesign()
	{
		title = Translation._("Advice");
		hintLabel.text = Translation._("What a difficult level! This booster might help!");
		boosterIcon.sprite2D = BoosterManager.Instance.getSpriteByBooster(booster);
		BoosterInfo boosterDescription = BoosterManager.Instance.getBoosterDescription(booster);
		boosterInfoLabel.text = Translation._(boosterDescription.description);
		buttonLabel.text = Translation._("Use");
	}

	private void initWindowLogic()
	{
		signalOnClose.AddListener(delegate
		{
			if (signalOnCloseFromArgs != null)
			{
				signalOnCloseFromArgs.Invoke();
			}
			else
			{
				Debug.LogError("Signal is null.");
			}
		});
		// The use button fires signalOnUseBooster and then hides; a null signal only logs an error
		// and leaves the popup open.
		useButton.signalOnClick.AddListener(delegate
		{
			if (signalOnUseBooster != null)
			{
				signalOnUseBooster.Invoke();
				hide();
			}
			else
			{
				Debug.LogError("Signal is null.");
			}
		});
	}

	public static void createPopUp(GameScene parent, Params args)
	{
		openPopUp<HintForStarterBoostersPopUp>(parent, "HintForStarterBoostersPopUp", delegate(HintForStarterBoostersPopUp popup)
		{
			popup.init(args);
		});
	}
}
