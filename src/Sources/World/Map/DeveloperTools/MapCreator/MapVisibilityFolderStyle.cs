/*
 * Names the two map creator visibility folder styles: animated or static.
 */
namespace Sources.World.Map.DeveloperTools.MapCreator
{
    public enum MapVisibilityFolderStyle
    {
        Animated, Static
    }
}
