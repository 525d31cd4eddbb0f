/*
 * A hero type that adds no members of its own to Hero3D.
 */
namespace Sources.World.Map.MainCharacters
{
    public class CrowHero3D : Hero3D
    {
	}
}
