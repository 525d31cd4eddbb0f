/*
 * Lists piggy bank analytics events, from event start to a successful buy-out.
 */
namespace Sources.Platform.Analytics
{
    public enum PiggyBankAnalyticsEvents
    {
        EventStart,
        EnoughCoinsReached,
        BecameFullBank,
        BuyOutPressed,
        BuyOutSuccess
    }
}
