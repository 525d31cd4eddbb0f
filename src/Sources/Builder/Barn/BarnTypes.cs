// The barn's small records: a priced purchase, a stored quantity, a product's unlock state and
// the product kinds that the barn pop-ups tell apart.
using Sources.Builder.Entities;

namespace Sources.Builder.Barn
{
    public class BarnProductPurchase
    {
        public int productId;
        public int quantity;
        public int price;
    }

    public class BarnProductQuantity
    {
        public BarnProduct product;
        public int quantity;
    }

    public class BarnProductUnlockState
    {
        public enum State
        {
            Available,
            Locked
        }

        public BarnProduct product;
        public State state;
    }

    public static class BarnTypes
    {
        public const int CROP = BarnProductType.Crop;
        public const int TOOLS = BarnProductType.BuildingTool;
    }
}
