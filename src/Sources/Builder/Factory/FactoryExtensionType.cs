/*
 * Names the two ways a factory can be extended: boxes or shelves.
 */
namespace Sources.Builder.Factory
{
    public enum FactoryExtensionType
    {
        ExtendBoxes,
        ExtendShelves
    }
}
