/*
 * Holds integer constants for barn product ids and product types, kept as plain ints rather than
 * enums.
 */
using Sources.Builder.Factory;
using Sources.Economics.Coins;

namespace Sources.Builder.Entities
{
    public static class BarnProductId
    {
        //not rendered - just do not created any model and view instances
        public const int NotRendered = -10;

        /// <summary>
        /// Negative ids mark special cases: -10 means not rendered and -1 means unknown. 0 is None,
        /// and real products start at 1.
        /// </summary>
        public const int Unknown = -1;
        public const int None = 0;

        public const int Wheat = 1;

        //factory product
        public const int Brick = 4;
        public const int Can = 5;
        public const int Saw = 6;
    }

    public static class BarnProductType
    {
        public const int Unknown = -1;
        public const int Crop = 1;

        public const int BuildingTool = 2;
        public const int FactoryProduct = 3;
        public const int AnimalHouseProduct = 4;
    }
}
