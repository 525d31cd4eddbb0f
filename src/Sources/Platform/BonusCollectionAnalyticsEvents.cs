/*
 * Lists bonus collection analytics events: the start, three gift claims and a refill.
 */
namespace Sources.Platform
{
    public enum BonusCollectionAnalyticsEvents
    {
        StartEvent,
        GetGift1,
        GetGift2,
        GetGift3,
        Refill
    }
}
