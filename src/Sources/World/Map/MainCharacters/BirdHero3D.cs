/*
 * A hero type that adds no members of its own to Hero3D.
 */
namespace Sources.World.Map.MainCharacters
{
    public class BirdHero3D : Hero3D
    {
	}
}
