/// <summary>
/// Holds the shared swipe duration value of 200.
/// </summary>
public class CoreDurations { // Продолжительность
	public const int Swipe = 200;
}
