/*
 * Generic message popup used by most simple dialogs. A Params object supplies the title, texts,
 * button title and callbacks, and the prefab named by design decides which buttons and labels
 * exist. createPopUp opens the prefab and calls Init before the optional callback, and Start wires
 * whichever buttons are present. Every exit runs its callback and then hide, and the hideStarted
 * check lets only the first exit run a callback.
 */
using UnityEngine;

public class MessagePopUp : PopUp 
{
    /// <summary>
    /// Any field left null is skipped: the prefab's own title, texts and button label remain, and
    /// the matching handler only hides.
    /// </summary>
    public class Params
	{
		public string title;
		public string message;
        public string secondaryMessage;
		public string buttonTitle;
		public CallbackVoid onClose;
		public CallbackVoid onButtonClick;
		public CallbackVoid onYes;
		public CallbackVoid onNo;
	}

	[Header("MessagePopUp config (Optional)")]
	public CandyButton continueButton;
	public CandyButton yesButton;
	public CandyButton noButton;
	public UILabel label;
    public UILabel secondaryLabel;
	public ChildPrefab childPrefab;

	/// <summary>
	/// Set by Init. The handlers read it, so they expect Init to have run.
	/// </summary>
	private Params _params;

	// Use this for initialization
	void Start () 
	{
		signalOnClose.AddListener(onClose);
		if(continueButton != null)
		{
			continueButton.signalOnClick.AddListener(onButtonClick);
		}

		if(yesButton != null)
		{
			yesButton.signalOnClick.AddListener(onYesClick);
		}

		if(noButton != null)
		{
			noButton.signalOnClick.AddListener(onNoClick);
		}
	}

	private void Init(Params config)
	{
		_params = config;
		if(_params.title != null)
		{
			title = _params.title;
		}
		if(_params.message != null && label != null)
		{
			// If a CandyLabel sits on the same object it takes the text; otherwise the plain
			// UILabel is set.
			CandyLabel label_2 = label.GetComponent<CandyLabel>();
			if(label_2 != null)
			{
				label_2.text = _params.message;
			}
			else
			{
				label.text = _params.message;
			}
		}
        if (_params.secondaryMessage != null && secondaryLabel != null)
        {
            CandyLabel label_2 = secondaryLabel.GetComponent<CandyLabel>();
            if (label_2 != null)
            {
                label_2.text = _params.secondaryMessage;
            }
            else
            {
                secondaryLabel.text = _params.secondaryMessage;
            }
        }
        if (_params.buttonTitle != null && continueButton != null)
        {
            continueButton.buttonText = _params.buttonTitle;
        }
	}

	public void onClose()
	{
        // Stops a second exit, such as a button click after closing has begun, from running
        // another callback.
        if (!hideStarted)
        {
            if (_params.onClose != null)
            {
                _params.onClose();
            }
            hide();
        }
	}

	public void onButtonClick()
	{
        if (!hideStarted)
        {
            if (_params.onButtonClick != null)
            {
                _params.onButtonClick();
            }
            hide();
        }
	}

	public void onYesClick()
	{
        if (!hideStarted)
        {
            if (_params.onYes != null)
            {
                _params.onYes();
            }
            hide();
        }
	}

	public void onNoClick()
	{
        if (!hideStarted)
        {
            if (_params.onNo != null)
            {
                _params.onNo();
            }
            hide();
        }
	}

	/// <summary>
	/// The callback receives the popup after Init has filled it in.
	/// </summary>
	public static void createPopUp(GameScene parent, string design, Params popup_params, PopUp.Callback<MessagePopUp> callback = null)
	{
		PopUp.openPopUp<MessagePopUp>(parent, design, (popup) =>
			{
				popup.Init(popup_params);
				if(callback != null)
				{
					callback(popup);
				}				
			});
	}
}
