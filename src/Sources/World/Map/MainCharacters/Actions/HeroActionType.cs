/*
 * Says whether a hero action needs a world object or has no requirements.
 */
namespace Sources.World.Map.MainCharacters.Actions
{
    public enum HeroActionType
    {
        WorldObjectRequired,
        NoRequirements
    }
}
