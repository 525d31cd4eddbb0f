/*
 * Enumerates kinds of pending player actions, each with a fixed integer value from 1 to 45, with
 * 11 to 13 unused.
 */
namespace Sources.Backend.PendingActions
{
    public enum PendingActionType
    {
        /// <summary>
        /// Starting at 1 means the default value 0 matches no member. The next nine members count
        /// up implicitly, so PrizeForTask is 10.
        /// </summary>
        LevelPassed = 1,
        ApproveTask,
        UseCoins,
        BuyInnerProduct,
        UseBooster,
        DailyBonusReward,
        UnlimitedLivesGift,
        ChangeNickname,
        FinishDay,
        PrizeForTask,

        /// <summary>
        /// The explicit 14 leaves a gap after PrizeForTask. Adding a member above this line without
        /// a value shifts only the implicit ones.
        /// </summary>
        RewardedVideo = 14,

        /// <summary>
        /// From here on, every value is written out and they run consecutively to 45, so inserting
        /// a member never renumbers the others.
        /// </summary>
        BuilderFieldStartGrowing = 15,
        BuilderFieldCollect = 16,
        BuyDecor = 17,
        BuilderFarmLevelUp = 18,
        BuilderBarnSellProduct = 19,
        BuilderBarnIncreaseCapacity = 20,
        BuilderBarnBuyProduct = 21,
        BuilderFactoryAddToBox = 22,
        BuilderFactoryMakeActive = 23,
        BuilderFactoryMoveToShelf = 24,
        BuilderFactoryMoveToBarn = 25,
        BuilderFactoryBuyExtension = 26,
        BuilderAnimalHouseStartProducing = 27,
        BuilderAnimalHouseCollect = 28,
        BuilderAnimalHouseBuyExtension = 29,
        BuilderOrderCreate = 30,
        BuilderOrderCancel = 31,
        BuilderOrderSend = 32,
        BuilderOrderCollectReward = 33,
        ChangeAvatar = 34,
        SocialCloseRequest = 35,

        PiggyStartEvent = 36,
        GrowUpEventStart = 37,
        GrowUpEventGift = 38,
        
        PiggyFinishEvent = 39,
        
        BuyNewDecor = 40,
        
        BonusCollectionStart = 41,
        BonusCollectionLevelWin = 42,
        BonusCollectionLevelLose = 43,
        BonusCollectionOpenGift = 44,
        BonusCollectionLivesRefill = 45
    }
}
