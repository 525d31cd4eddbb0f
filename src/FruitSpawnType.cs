/// <summary>
/// Spawn codes read from level data: 1 to 6 are plain colors and 7 to 10 select feature fruits.
/// Code n maps to config index n-1 in TapLayer_AlgorithmExtension.
/// </summary>
public class FruitSpawnType
{
    public static readonly int SPAWN_BLUE = 1;
    public static readonly int SPAWN_RED = 2;
    public static readonly int SPAWN_GREEN = 3;
    public static readonly int SPAWN_ORANGE = 4;
    public static readonly int SPAWN_VIOLETT = 5;
    public static readonly int SPAWN_YELLOW = 6;
    public static readonly int SPAWN_SPIRALL = 7;
    public static readonly int SPAWN_MYSTERY = 8;
    public static readonly int SPAWN_COLLECT1 = 9;
    public static readonly int SPAWN_COLLECT2 = 10;
}
