/*
 * Declares discount reasons for additional moves and offer fruit types, both numbered from 1.
 */
namespace Sources.Economics.Coins
{
    public enum AdditionalMovesDiscount
    {
        NoCoinsDiscount = 1,
        LastLifeDiscount = 2
    }

    public enum OfferFruitType
    {
        Super = 1,
        Line = 2,
        Bomb = 3
    }
}
