/*
 * Lists payment categories. None is first, so it equals 0, the enum's default value.
 */
namespace Sources.Economics.Transactions
{
    public enum PaymentCategory
    {
        None,

        Coins,
        Transaction_1,

        WeekendSale,
        SeasonalSale,

        Lives,
        Moves,
        Moves_Discount,
        Boosters,
        AverageCheck,
        HigherCheck,
        
        Crystals,
        CoinsPack
    }
}
