/*
 * Holds, with no logic of its own, a factory's active product, its producing or finished flags,
 * end time and speed-up price.
 */
using Sources.Builder.Entities;

namespace Sources.Builder.Factory
{
    public class FactoryActiveProductState
    {
        public BarnProduct product;
        public bool isProducing;
        public bool isFinished;
        public long productionEndTime;
        public int speedUpPrice;
        
        public FactoryActiveProductState()
        {
        }
    }
}
