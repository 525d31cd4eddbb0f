/// <summary>
/// Shared static ids for the state tags and the states grouped under them; CoreShuffleMatch3.init
/// overwrites them with ids created from a StateId.
/// </summary>
public class CoreStateTags {
    public static int Swipe = 0;
    public static int FallingSystem;
    public static int Score;
    public static int Shuffle;
    public static int Aims;
    public static int Shine;
}

/// <summary>
/// The numbers below are only initial values; init replaces each of these eleven with an id created
/// under its tag.
/// </summary>
public class CoreStates {
    public static int SwipeForward	= 101;
    public static int SwipeBackward	= 102;

    public static int MoveFruitDown	= 501;

    public static int ShowScore		= 601;
    public static int FlyPlacedFruit= 602;

    public static int ShufflePoint	= 701;
    public static int ShuffleInfo	= 702;

    public static int AimShow		= 801;
    public static int AimCollect	= 802;
    public static int AimHide		= 803;

    public static int ShowShine     = 901;
}
