/// <summary>
/// Issues color IDs, with 0 reserved for Special. All default colors must come from getDefaultId
/// before any getId call; once FreeId passes DefaultCount it throws.
/// </summary>
public static class FruitColor
{
    public const int Special = 0;
    public static int DefaultCount = 1;
    private static int FreeId = 1;

    // When marking new colors as "default" they need to be reserved
    public static int getDefaultId() {
        if (FruitColor.DefaultCount == FruitColor.FreeId) {
            int result = FruitColor.DefaultCount;
            FruitColor.DefaultCount++;
            FruitColor.FreeId++;
            return result;
        }
        throw new System.Exception("The getDefaultId() is called after getId()");
    }

    public static int getId() {
        int result = FruitColor.FreeId;
        FruitColor.FreeId++;
        return result;
    }
}
