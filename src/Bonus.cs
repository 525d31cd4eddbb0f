/// <summary>
/// Supplies hooks for a bonus-collection event. The level pop-up and the lose pop-up switch to
/// their bonus-collection views, and the win animation shows the end-of-level coins at the next
/// depth.
/// </summary>
public class BonusCollectionLevelPopUpDecorator : ILevelPopUpDecorator
{
    public BonusCollectionLevelPopUpDecorator()
    {
    }

    public void initPopUp(Sources.PopUps.LevelPopUp.LevelPopUp popUp)
    {
        popUp.initBonusCollectionEvent();
    }
}

public class BonusCollectionLoseLevelPopUpDecorator : ILoseLevelPopUpDecorator
{
    private int closeIndex = 0;

    public BonusCollectionLoseLevelPopUpDecorator()
    {

    }

    public void initLoseLevelPopUp(Sources.PopUps.LoseLevelPopUp.LoseLevelPopUp popUp)
    {
        popUp.showBonusCollection();
    }

    /// <summary>
    /// The first close shows the remaining-lives view and returns false to keep the pop-up open;
    /// every later close returns true. closeIndex is never reset, so only this instance's first
    /// close is intercepted.
    /// </summary>
    public bool onCloseClick(Sources.PopUps.LoseLevelPopUp.LoseLevelPopUp popUp)
    {

        if (closeIndex == 0)
        {
            closeIndex++;
            popUp.showBonusCollectionRemainingLives();
            return false;
        }
        else
        {
            return true;
        }
    }
}

public class BonusCollectionWinAnimations : IWinLevelAnimations
{
    public BonusCollectionWinAnimations()
    {
    }

    public void startLevelWinAnimation(LevelScene scene)
    {
        scene.panel.showLevelEndCoins(GameScene.NextDepth, scene.panel.grandpaEndLevel);
    }
}
