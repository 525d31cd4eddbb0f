/*
 * Declares a contract for an object that creates a DragonBones Slot.
 */
namespace DragonBones.Unity
{
    public interface ISlotCreator
    {
        Slot createSlot();
    }
}
