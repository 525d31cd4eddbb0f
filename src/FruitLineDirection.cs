/// <summary>
/// Issues sequential line-direction IDs from 1; 0 is reserved for None.
/// </summary>
public static class FruitLineDirection
{
	private static int FreeId = 1;
    public const int None = 0;

    public static int getId() {
        int result = FruitLineDirection.FreeId;
        FruitLineDirection.FreeId++;
        return result;
    }
}
