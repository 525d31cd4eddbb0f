/*
 * Lists field growth phases in order, from None through Tiny and Medium to Finished.
 */
namespace Sources.Builder.Fields
{
    public enum FieldGrowingPhase
    {
        None,
        Tiny,
        Medium,
        Finished
    }
}
