/*
 * Outcome codes for starting field growth. Success is 0, and InternalError is set apart at 100.
 */
namespace Sources.Builder.Fields
{
    public enum FieldStartGrowResult
    {
        Success, 
        NotEnoughResources,
        FieldIsOccupied,
        InternalError = 100
    }
}
