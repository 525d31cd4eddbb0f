/*
 * Lists order states: canceled, ready for shipping, or not ready.
 */
namespace Sources.Builder.Orders
{
    public enum OrderState
    {
        CanceledOrder, ReadyForShipping, NotReady
    }
}
