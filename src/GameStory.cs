/*
 * Holds only integer constants and no behaviour. Because they are const, each value is copied at
 * compile time into the code that reads it, so a changed value takes effect only after that code
 * is rebuilt.
 */
using UnityEngine;

/// <summary>
/// A plain class rather than a static one, so it can still be instantiated, though it has no
/// instance state.
/// </summary>
public class GameStory{
	public const int MIN_LEVEL_FOR_REWARDED_VIDEO_IN_TASKSPOPUP = 12;
    public const int EXTRA_PUSHES_TILL_LEVEL = 20;
    public const int ShowArrowOnLevelPopUpUntilLevel = 5;
    public const int ShowArrowOverNextLevelIcon = 5;
    public const int Rate_PopUp_MinLevel = 11; 
    public const int Invite_Friends_PopUp_MinLevel = 14;
    /// <summary>
    /// Paired with LikeMe_MinNextLevel_Second as a separate constant, so the two values can be
    /// moved independently.
    /// </summary>
    public const int LikeMe_MinNextLevel = 16;
    public const int LikeMe_MinNextLevel_Second = 50;
    public const int Tutorial_StarterPack = 15;
    public const int Tutorial_DailyBonus = 8;
    public const int Tutorial_StartingBooster_Stripe = 22;
    public const int Tutorial_StartingBooster_Bomb = 17;
    public const int Tutorial_StartingBooster_Moves5 = 26;
    public const int AskPushPermissions = 3;
    public const int DailyBonus_MinNextLevel = 8;
    public const int StarterPack_Sticker_MinNextLevel = 9;
    public const int StarterPack_PopUp_MinNextLevel = 22;
    public const int WeekendSale_Sticker_MinNextLevel = 12;
    public const int WeekendSale_PopUp_MinNextLevel = 25; 
    public const int InviteFriends_MinGameTutorial = 7;
    public const int SendLives_MinNextLevel = 15;
    public const int MIN_LEVEL_TO_SHARE = 11;
    public const int FREE_ULIVES_MIN_LEVEL = 16;
    public const int STARTER_BOOSTER_HINT_MIN_LEVEL = 28;
    public const int BOOSTER_PULSE_DURING_GAME_MIN_NEXT_LEVEL = 31;
    public const int ALLOW_SALE_NEXT_LEVEL = 6; 
    public const int MAX_LEVEL_FOR_PLUS5MOVES_TUTORIAL = 20;
    public const int PIGGY_EVENT_MIN_NEXT_LEVEL = 20;
    public const int GROW_UP_EVENT_MIN_NEXT_LEVEL = 35;
    public const int SHOW_ZOO_PROMO_MIN_LEVEL = 26; 
    public const int BONUS_COLLECTION_EVENT_MIN_LEVEL = 20;
}
