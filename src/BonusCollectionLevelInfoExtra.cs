/*
 * Supplies the level settings for a bonus-collection level. It reports the level as neither
 * hard-capable nor a main level, and titles it "Level N/8". The constructor registers two textures
 * in its own resource holder, which later serve as the background and the collection icon.
 * Winning, quitting and losing all hand control to BonusCollectionManager.endBonusCollectionLevel;
 * only a win passes true and the real score. The win-animation object is built once and reused,
 * while both popup decorators are created anew on every call.
 */
using System.Collections.Generic;
using Sources.GameEvents.BonusCollection;
using UnityEngine;

public class BonusCollectionLevelInfoExtra : ILevelInfoExtra
{
    public LevelInfo levelInfo { get; private set; }
    private readonly BonusCollectionWinAnimations bonusCollectionWinAnimations;
    private readonly ResourceHolder resourceHolder;
    /// <summary>
    /// Stays 1 whenever the constructor argument falls outside 1..8.
    /// </summary>
    private readonly int bonusLevelId = 1;
    
    private const string backgroundName = "res/Levels/levelbackground/bonus-collection-background.png";
    private const string collectionIcon = "res/Levels/flags/bonusevent-levels-icon.png";

    public BonusCollectionLevelInfoExtra(int bonusLevelId, LevelInfo levelInfo)
    {
        // For example, 5 is stored as given, while 0 or 9 leaves the default of 1.
        if (bonusLevelId >= 1 && bonusLevelId <= 8)
        {
            this.bonusLevelId = bonusLevelId;
        }

        this.levelInfo = levelInfo;

        resourceHolder = new ResourceHolder();
        bonusCollectionWinAnimations = new BonusCollectionWinAnimations();

        // Registering both paths here is what lets getLevelBackground and getCollectionIcon fetch
        // them later through getTexture.
        resourceHolder.addFile(backgroundName);
        resourceHolder.addFile(collectionIcon);
    }

    public bool canBeHard()
    {
        return false;
    }

    public string getLevelPopUpTitle()
    {
        string res = "Level {count}";
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("count", getDisplayedLevelId().ToString());

        // The "/8" is added after translation, so id 3 yields the translated "Level 3" followed by
        // "/8".
        return Translation._(res, parameter) + "/" + 8;
    }

    public bool isMainLevel()
    {
        return false;
    }

    public int getDisplayedLevelId()
    {
        return bonusLevelId;
    }

    public Sprite getLevelBackground()
    {
        return resourceHolder.getTexture(backgroundName);
    }

    public Sprite getCollectionIcon()
    {
        return resourceHolder.getTexture(collectionIcon);
    }

    public ResourceHolder getResourcesHolder()
    {
        return resourceHolder;
    }

    public void openNextSceneOnWin(LevelScene scene, int score)
    {
        BonusCollectionManager.Instance.endBonusCollectionLevel(true, score);
    }

    public void openNextSceneOnQuit(LevelScene scene)
    {
        BonusCollectionManager.Instance.endBonusCollectionLevel(false, 0);
    }

    public void openNextSceneOnLose(LevelScene scene)
    {
        BonusCollectionManager.Instance.endBonusCollectionLevel(false, 0);
    }

    public IWinLevelAnimations getWinLevelAnimation()
    {
        return bonusCollectionWinAnimations;
    }

    public ILoseLevelPopUpDecorator getLoseLevelPopUpDecorator()
    {
        return new BonusCollectionLoseLevelPopUpDecorator();
    }

    public ILevelPopUpDecorator getLevelPopUpDecorator()
    {
        return new BonusCollectionLevelPopUpDecorator();
    }
}
