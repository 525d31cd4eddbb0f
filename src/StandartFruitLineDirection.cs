/// <summary>
/// Line direction ids assigned by StandartCombinations.init; 0 until then.
/// </summary>
public class StandartFruitLineDirection {
	public static int Vertical = 0;
	public static int Horizontal = 0;
	public static int Both = 0;
}
