/*
 * The player's experience points, read from the current player (the farm level counts from them).
 */
namespace Sources.Economics.Experience
{
    public class ExperienceManager : EconomyManager<ExperienceManager>
    {
        public int experienceQuantity
        {
            get { return player.experience; }
        }
    }
}
