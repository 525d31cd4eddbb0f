/*
 * Names the booster kinds. Three of them carry a Start_ prefix.
 */
namespace Sources.Economics.Boosters
{
    public enum Booster
    {
        Bomb,
        Stripes,
        Start_Moves5,
        Start_BombStripe,
        Start_Super
    }
}
