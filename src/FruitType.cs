/// <summary>
/// Issues sequential fruit type IDs from 2; 0 is None and 1 is Normal.
/// </summary>
public static class FruitType
{
    public const int None = 0;
    public const int Normal = 1;
	private static int FreeId = 2;

    public static int getId() {
        int result = FruitType.FreeId;
        FruitType.FreeId++;
        return result;
    }
}
