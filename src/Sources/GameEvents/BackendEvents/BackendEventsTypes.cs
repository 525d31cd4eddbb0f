/*
 * Type string for bonus-collection backend events.
 */
namespace Sources.GameEvents.BackendEvents
{
    public class BackendEventsTypes
    {
        public const string BonusCollection = "bonus-collection-2";
    }
}
