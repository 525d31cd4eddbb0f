/// <summary>
/// Colour ids assigned by StandartCombinations.init; all 0 before then.
/// </summary>
public class StandartFruitColor {
	public static int Green = 0;
	public static int Yellow = 0;
	public static int Violet = 0;
	public static int Orange = 0;
	public static int Red = 0;
	public static int Blue = 0;
	public static int Pink = 0;
}
