/*
 * Delegate that builds a hero action from a given parameter object.
 */
namespace Sources.World.Map.MainCharacters.Actions
{
    public delegate IHeroAction HeroActionCreator(HeroActionParameter parameter);
}
