/// <summary>
/// Per-level holder for the black shell's maximum layer count.
/// </summary>
public class BlackShell_LevelInfo
{
    public static int LevelInfoId = 0;

    public int maxLayers;
}
