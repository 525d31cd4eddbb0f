
/*
 * Settings section of the side panel. Start wires the social log-in and log-out buttons, which
 * only forward to signalLogIn and signalLogOut, plus the like and reset buttons, and shows a short
 * player id. createSettingsPanel runs on each opening: it shows whichever social button fits the
 * current login state and rewires the help, rate, rename and language buttons.
 */
using Sources.Platform.Social.Routes;

using UnityEngine;

using Object = UnityEngine.Object;

public class RightSettingsPanel : MonoBehaviour {
    
    [Header("RightSettingsPanel config")]

    public LoadingOverlay loading;
    public ChooseLevelScene scene;
    
    public CandyButton socialLogIn;
    public CandyButton socialLogOut;
    public GGButton helpButton;
    public GGButton rateButton;
    public GGButton changeNameButton;
    public GGButton languageSettingsButton;
    public GGButton resetButton;
    public GGButton likeButton;
    public CandyLabel idLabel;
    
    public SignalVoid signalLogOut = new SignalVoid();
    public SignalVoid signalLogIn = new SignalVoid();
    
    void Start() {
        
        if(socialLogOut != null)
            socialLogOut.signalOnClick.AddListener(onSocialLogOut);
        
        if(socialLogIn != null)
            socialLogIn.signalOnClick.AddListener(onSocialLogIn);
        
        // The like button and, in createSettingsPanel, the help button both lead to onHelpClick.
        likeButton.signalOnClick.AddListener(onHelpClick);

        resetButton.signalOnClick.AddListener(onResetProgress);
        
        // Needs a player id of at least 8 characters; Substring throws ArgumentOutOfRangeException
        // for a shorter one.
        idLabel.text = "My ID: " + Api.Instance.currentPlayer.playerId.Substring(0, 8);
    }
    
    void onSocialLogOut() {
        
        signalLogOut.Invoke();    
    }

    void onSocialLogIn() {
        
        signalLogIn.Invoke();        
    }

    void onRateClick() {

        // Marks the game as rated before sending the player to the store listing for
        // GameConfig.PackageId.
        RateGamePopUp.markRated();
        IsPackageInstalled.openStore(GameConfig.PackageId, IsPackageInstalled.OpenMode.StoreListing);
    }
    
    void onHelpClick() {
        
        LikeMiniRoute.openGameGroup();
        
    }

    void onChangeNameClick() {
        
        ChangePlayerNamePopUp.createPopUp(GameScene.activeScene, ChangePlayerNamePopUp.Mode.ChangeNickname, null);
    }
    
    void onLanguageClick()
    {
        Sources.PopUps.LanguageSettingPopUp.LanguageSettingPopUp.createPopUp(GameScene.activeScene);
    }

    void onResetProgress()
    {
        // No follow-up action is passed for when the reset route completes.
        ResetProgressRoute.startResetProgressRoute(GameScene.activeScene, () => { });
    }

    public void refreshSocialButton() {
        
        // Exactly one of the two social buttons stays active; both must be assigned, which
        // createSettingsPanel checks before calling.
        if(ApiAuth.Instance.isSocialLoggedIn) {
            socialLogOut.gameObject.SetActive(true);
            socialLogIn.gameObject.SetActive(false);
        } else {
            socialLogIn.gameObject.SetActive(true);
            socialLogOut.gameObject.SetActive(false);
        }
    }

    public void createSettingsPanel()
    {
        if (socialLogOut != null && socialLogIn != null)
        {
            refreshSocialButton();
        }
        
        // The panel is created on every opening: listeners from an earlier one go first.
        helpButton.signalOnClick.RemoveListener(onHelpClick);
        rateButton.signalOnClick.RemoveListener(onRateClick);
        changeNameButton.signalOnClick.RemoveListener(onChangeNameClick);
        languageSettingsButton.signalOnClick.RemoveListener(onLanguageClick);
        helpButton.signalOnClick.AddListener(onHelpClick);
        rateButton.signalOnClick.AddListener(onRateClick);
        changeNameButton.signalOnClick.AddListener(onChangeNameClick);
        languageSettingsButton.signalOnClick.AddListener(onLanguageClick);
    }
}
