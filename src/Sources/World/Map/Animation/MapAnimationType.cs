/*
 * Names the map animation kinds: none, or an appear animation.
 */
namespace Sources.World.Map.Animation
{
    public enum MapAnimationType
    {
        None,
        AppearAnimation
    }
}
