// The other half of Hero3D: the marker of the hero actions allowed to drive its protected parts.
namespace Sources.World.Map.MainCharacters
{
    public partial class Hero3D
    {
        public interface IFriend
        {
        }
    }
}
