/*
 * A Hero3D subclass that adds no members of its own.
 */
namespace Sources.World.Map.MainCharacters
{
	public class GenericHero3D : Hero3D {
	}
}
