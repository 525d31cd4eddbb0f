namespace Sources.World.Map.Viewer
{
    public enum ClickActionCategory
    {
        None = 0,

        /// <summary>
        /// Random bush in the FarmBushs animation name
        /// </summary>
        Bush = 1,
        Bench_Right = 8,
        Bench_Left = 9,
        Flowers = 10,

        Fountain = 13,

        /// <summary>
        /// Mega animation with chickens, turkey and noname dog 
        /// </summary>
        AllAnimalsHouse = 2,

        /// <summary>
        /// Same as 1
        /// </summary>
        MainBuilding = 1001,
        TreeWithSwing = 1002,
        FairFruits = 1003,
        WaterSupply = 1004,
        Scarecrow = 1005,
        DogHouse = 1006,
        TurkeyHouse = 1007,

        /// <summary>
        /// Same as 2
        /// </summary>
        RedBirdHouse = 1008,

        /// <summary>
        /// Same as 2
        /// </summary>
        Tractor = 1009,
        DogFoodBowl = 1010,

        /// <summary>
        /// Same as 1011
        /// </summary>
        Swing = 1011,

        /// <summary>
        /// Same as 2
        /// </summary>
        Bicycle = 1012,

        /// <summary>
        /// Same as 1011"
        /// </summary>
        ChairForGrannyTeaing = 1011,

        /// <summary>
        /// Same as 1011
        /// </summary>
        ChairForGrandpaTeaing = 1013,
        AliceSwing = 1014,
    }
}
