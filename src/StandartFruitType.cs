/// <summary>
/// Normal is fixed at 1; special type ids come from init.
/// </summary>
public class StandartFruitType {
	public const int Normal = 1;
	public const int Nothing = FruitType.None;
	public static int Line = 0;
	public static int Super = 0;
	public static int Bomb = 0;
	public static int XFour = 0;
}
