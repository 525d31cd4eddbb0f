/*
 * Makes the slots of armatures drawn by UIDragonBones: each one a UISlot.
 */
namespace DragonBones.Unity
{
    public class UISlotCreator : ISlotCreator
    {
        public Slot createSlot()
        {
            return new UISlot();
        }
    }
}
