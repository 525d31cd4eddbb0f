/*
 * Kinds of tracked heroes. Other comes first, so it is the default value.
 */
namespace Sources.World.Map.Walking
{
    public enum TrackHeroType
    {
        Other, MainHero, Granny, Grandpa, OrdersCar
    }
}
