/*
 * Log-in prompt that reports the player's choice through two signals: signalLogIn from the log-in
 * button and signalSkip from the optional skip button. The optional OK button only starts hiding
 * and raises neither signal itself. The hideStarted checks stop a click from raising a signal once
 * hiding has begun.
 */
using UnityEngine;

public class SocialLogInPopUp : PopUp {
	[Header("SocialLogInPopUp config")]
    public CandyButton skipButton;
    public CandyButton logInButton;
    public CandyButton okButton;

    public SignalVoid signalLogIn = new SignalVoid();

    public SignalVoid signalSkip = new SignalVoid();

    // Use this for initialization
    void Start () {
		title = Translation._("Log In");
        // Hooks signalSkip to signalOnClose, so closing the popup is reported as a skip.
        ExtendUnityEvent.AddListener(signalOnClose, signalSkip);

        if (skipButton != null)
        {
		    skipButton.signalOnClick.AddListener(onSkipClick);
        }

		logInButton.signalOnClick.AddListener(onLoginClick);

        if (okButton != null)
        {
            okButton.signalOnClick.AddListener(hideInitiated);
        }
	}

	public void onSkipClick()
	{
        if (!hideStarted)
        {
            signalSkip.Invoke();
            hide();
        }
	}

	public void onLoginClick()
	{
        if (!hideStarted)
        {
            signalLogIn.Invoke();
            hide();
        }
	}

	public static void createPopUp(GameScene parent, PopUp.Callback<SocialLogInPopUp> callback)
	{		
		PopUp.openPopUp<SocialLogInPopUp>(parent, "SocialLogIn", callback);
	}
}
