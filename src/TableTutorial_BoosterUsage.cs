/*
 * Shows a one-off overlay describing how to use a given booster. The board is darkened except for
 * the cells the booster can target, and the booster's button is drawn fully opaque while the UI is
 * blocked. showUsageTutorial sets the scene and booster before start. start then creates the
 * overlay, builds the cover and wires the background click. Ending through hide() runs at most
 * once: it restores the button's saved disabled alpha, unblocks the UI, hides the overlay and
 * drops those references.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.UI;
using Sources.Economics.Transactions;
using UnityEngine;

public class TableTutorial_BoosterUsage
{
    private LevelScene _scene;
    private Booster _booster;
    private Tutorial boosterUsagaOverlay;
    private bool ended;
    private GGButton blackBackground;
    /// <summary>
    /// Holds only the alpha of the button's disabled colour, saved before it is forced to 1 and
    /// restored at the end.
    /// </summary>
    private float disabledButtonColor;

    private UIButton boosterUIButton;

    private void setDefaultDisableTransparency(UIButton uiButton)
    {
        if (uiButton == null)
            return;
        Color disabledColor = uiButton.disabledColor;
        disabledColor.a = disabledButtonColor;
        uiButton.disabledColor = disabledColor;
    }

    private void onEnd()
    {
        // The guard makes repeated hide() calls harmless. Without it, a second call would
        // dereference the nulled _scene and overlay.
        if (ended)
            return;
        ended = true;

        setDefaultDisableTransparency(boosterUIButton);
        _scene.unblockUI();
        boosterUsagaOverlay.hide();
        this._scene = null;
        this.boosterUsagaOverlay = null;
        // Removing the listeners matters because the lambda from setCloseListener reads _scene,
        // which is null from here on.
        if (blackBackground != null)
            blackBackground.signalOnClick.RemoveAllListeners();
    }

    public void hide()
    {
        onEnd();
    }

    private void start()
    {
        // Order matters here, because drawBlackCover and setCloseListener both use the overlay
        // that getOverlay creates.
        getOverlay();
        drawBlackCover();
        setCloseListener();
    }

    private void drawBlackCover()
    {
        BoosterButton boosterButton =
            _scene.panel.boosterPanel.getBoosterButton(_booster);
        UI2DSprite sprite = null;
        if (boosterButton != null)
            sprite = boosterButton.GetComponent<UI2DSprite>();
        else
            Debug.LogError("Booster is null");
        List<Point> eligiblePointsForBooster =
            _scene.manager.boosters.getPointsEligibleForBooster();

        _scene.prepareTutorialOverlayForBoosterUsage
            (boosterUsagaOverlay.tableRenderer, eligiblePointsForBooster, sprite);

        enableColorOnTheBoosterButton(boosterButton);
    }

    private void enableColorOnTheBoosterButton(BoosterButton boosterButton)
    {
        // The UI is blocked before the null check, so it stays blocked even when no booster button
        // is found.
        _scene.blockUI();
        if (boosterButton == null)
            return;

        boosterUIButton = boosterButton.GetComponent<UIButton>();

        Color disabledColor = boosterUIButton.disabledColor;
        disabledButtonColor = disabledColor.a;
        // For example, a disabled alpha of 0.5 is stored and replaced by 1, so the disabled button
        // draws opaque until onEnd puts 0.5 back.
        disabledColor.a = 1;
        boosterUIButton.disabledColor = disabledColor;

        boosterButton.isEnabled = true;
        boosterButton.isEnabled = false;
    }

    private void getOverlay()
    {
        boosterUsagaOverlay =
            Tutorial.create(_scene, this._scene.tutorialBoosterUsage);
        boosterUsagaOverlay.tutorialText =
            ProductId_Inner.getBoosterInfo(_booster).usageDescription;

        boosterUsagaOverlay.content.girlPrefab.parent.transform.position =
            _scene.boosterTutorialPosition.position;
    }

    private void setCloseListener()
    {
        blackBackground = boosterUsagaOverlay.GetComponent<GGButton>();
        if (blackBackground != null)
            blackBackground.signalOnClick.AddListener(() =>
            {
                ShuffleMatch3Core core = _scene.manager;
                if (core != null)
                {
                    core.boosters?.markActiveBoosterAsUsed();
                    core.input.enableSwipe();
                }

                _scene.resumeBoosterPulsing();
                _scene.hideBoosterTutorial();
            });
        else
            Debug.LogError("GGButton is null.");
    }

    /// <summary>
    /// The fields must be set before start(), because start and everything it calls read _scene and
    /// _booster.
    /// </summary>
    public static TableTutorial_BoosterUsage showUsageTutorial(
        LevelScene scene, Booster booster_id)
    {
        TableTutorial_BoosterUsage usage = new TableTutorial_BoosterUsage();
        usage._scene = scene;
        usage._booster = booster_id;
        usage.start();
        return usage;
    }
}
