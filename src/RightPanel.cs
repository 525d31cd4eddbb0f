/*
 * A side panel that slides in from the right with either the promo list or the settings, driven by
 * two menu buttons. onMenuButtonClick acts as a small state machine over status: from closed a
 * button opens its section and slides the panel in, the same button again slides it out, and the
 * other button switches sections while the panel stays out. A click on the black overlay also
 * closes it. Sliding out ends in onFullyHidden, which sets the layout to its closed state and
 * deactivates the background.
 */
using System.Collections.Generic;

using Sources.DeveloperTools.StateLayout;

using UnityEngine;

public class RightPanel : MonoBehaviour {

    const float OPEN_TIME = 0.3f;
    
    [Header("RightPanel config")]

    public BlackOverlay blackOverlay;

    public GGButton promoButton;
    public GGButton settingsButton;

    /// <summary>
    /// Which section is open; every hideRightPanel call sets it back to Closed.
    /// </summary>
    private PanelStatus status;
    /// <summary>
    /// Makes showRightPanel and hideRightPanel do nothing when repeated.
    /// </summary>
    private bool right_shown;

    public UTweenable panelBackground;
    public Transform backgroundNode;

    public UTweenManager tween;

    /// <summary>
    /// promoSprites and settingsSprites use index 0 while their section is closed and 1 while it is
    /// open, so each needs at least two entries.
    /// </summary>
    public List<Sprite> promoSprites = new List<Sprite>();
    public List<Sprite> messageSprites = new List<Sprite>();
    public List<Sprite> settingsSprites = new List<Sprite>();
    
    public PromoGamePanel promoPanel;
    public RightSettingsPanel settingsPanel;

    public StateLayout stateLayout;
    
    public UIPanel ScrollViewZone;

    public SignalVoid signalOnOpened = new SignalVoid();

    private Vector2 closed_position;
    private Vector2 opened_position;
    private bool has_closed_position = false;

    public void showRightPanel() {

        if(!right_shown) {

            right_shown = true;
            
            signalOnOpened.Invoke();
            
            // Positions are taken once, on the first show: the current position counts as closed
            // and the open one lies one widget width to the left, so x 500 with width 300 opens at
            // x 200. This needs the panel at its closed place at that moment.
            if (! has_closed_position) {
                
                has_closed_position = true;
                
                closed_position = panelBackground.getPosition();
                opened_position = new Vector2(closed_position.x - panelBackground.GetComponent<UIWidget>().width, closed_position.y);
            }
            
            // Stops any slide still running before the background is reactivated and the panel
            // moves in.
            tween.stopAllActions(panelBackground);
            onBeforeShow();
            tween.runAction(panelBackground, UTweenAction.MoveTo(OPEN_TIME, opened_position));

            if(blackOverlay != null)
                blackOverlay.show();
        }
    }

    public void hideRightPanel() {

        if(right_shown) {

            right_shown = false;
            tween.stopAllActions(panelBackground);
            // The section's content stays visible while sliding and is switched to the closed mode
            // only when the move ends.
            tween.runAction(panelBackground, UTweenAction.MoveTo(OPEN_TIME, closed_position).then(UTweenAction.CallFunc(onFullyHidden)));
            if(blackOverlay != null)
                blackOverlay.hide();
            status = PanelStatus.Closed;
        }
    }

    public void initMenuButtons() {
        promoButton.signalOnClick.AddListener(() => {
            onMenuButtonClick(PanelButton.Promo);
        });

        settingsButton.signalOnClick.AddListener(() => {
            onMenuButtonClick(PanelButton.Settings);
        });
    }
    
    private void openPromoPanel() {
        stateLayout.setState(RightPanelMode.ModePromo);
        promoPanel.createPromoPanel();
    }

    private void openSettingsPanel() {
        stateLayout.setState(RightPanelMode.ModeSettings);
        settingsPanel.createSettingsPanel();
    }
    
    void onMenuButtonClick(PanelButton button_type) {

        switch (status) {
            case PanelStatus.Closed:
                if(button_type == PanelButton.Promo) {
                    // Content is chosen before the slide starts, so the panel comes in already
                    // showing the section.
                    promoButton.setBackgroundSprite(promoSprites[1]);
                    status = PanelStatus.OpenPromo;
                    openPromoPanel();
                    showRightPanel();
                } else if(button_type == PanelButton.Settings) {
                    settingsButton.setBackgroundSprite(settingsSprites[1]);
                    status = PanelStatus.OpenSettings;
                    openSettingsPanel();            
                    showRightPanel();
                } else {
                    promoButton.setBackgroundSprite(promoSprites[0]);
                    status = PanelStatus.Closed;
                    stateLayout.setState(RightPanelMode.ModeClose);            
                }

                break;
            case PanelStatus.OpenPromo:
                if(button_type == PanelButton.Promo) {
                    promoButton.setBackgroundSprite(promoSprites[0]);
                    hideRightPanel();
                    status = PanelStatus.Closed;
                } else if(button_type == PanelButton.Settings) {
                    settingsButton.setBackgroundSprite(settingsSprites[1]);
                    promoButton.setBackgroundSprite(promoSprites[0]);
                    status = PanelStatus.OpenSettings;
                    openSettingsPanel();
                }

            break;
            case PanelStatus.OpenSettings:
                if(button_type == PanelButton.Settings) {
                    settingsButton.setBackgroundSprite(settingsSprites[0]);
                    hideRightPanel();
                    status = PanelStatus.Closed;
                } else if(button_type == PanelButton.Promo) {
                    promoButton.setBackgroundSprite(promoSprites[1]);
                    settingsButton.setBackgroundSprite(settingsSprites[0]);
                    status = PanelStatus.OpenPromo;
                    openPromoPanel();
                }

            break;
        }
    }

    private void onSomewhereClick() {
        // Both sprites are reset because either section may be open; hideRightPanel sets status to
        // Closed.
        promoButton.setBackgroundSprite(promoSprites[0]);
        settingsButton.setBackgroundSprite(settingsSprites[0]);
        hideRightPanel();
    }

    private void onFullyHidden() {
        
        stateLayout.setState(RightPanelMode.ModeClose);
        backgroundNode.gameObject.SetActive(false);
    }

    private void onBeforeShow() {
        
        backgroundNode.gameObject.SetActive(true);
    }

    public void setDepth(int new_depth) {

        ScrollViewZone.depth = new_depth;
        promoPanel.scrollPanel.depth = new_depth;
    }

    void Start() {

        // Puts the panel in its hidden state before any button can open it.
        onFullyHidden();
        if(blackOverlay != null) {
            blackOverlay.signalOnClick.AddListener(onSomewhereClick);
        }

        initMenuButtons();
    }
}
