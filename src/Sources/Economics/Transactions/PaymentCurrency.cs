/*
 * Names the two currencies a payment can use: coins or crystals.
 */
namespace Sources.Economics.Transactions
{
    public enum PaymentCurrency
    {
        Coins, Crystals
    }
}
