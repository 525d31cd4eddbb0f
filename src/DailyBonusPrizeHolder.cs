/// <summary>
/// Holds the state layout that switches the daily bonus prize view between simple, jackpot and
/// empty.
/// </summary>
public class DailyBonusPrizeHolder : UnityEngine.MonoBehaviour
{
    [Sources.DeveloperTools.StateLayout.StateLayoutEnum]
    public enum TypePrizeState
    {
        Simple = 1,
        JackPot = 2,
        None = 3
    }

    public Sources.DeveloperTools.StateLayout.StateLayout typePrizeStateLayout;
}
