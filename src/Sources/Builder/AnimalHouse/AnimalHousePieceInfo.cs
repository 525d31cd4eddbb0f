// The state of one animal slot of an animal house, as AnimalHouseManager derives it.
namespace Sources.Builder.AnimalHouse
{
    public class AnimalHousePieceInfo
    {
        public enum State
        {
            Free,
            Producing,
            FinishedProducing,
            ForSale,
            Locked
        }

        public State state;
        public int purchasePrice;
        public long productionEndTime;
    }
}
