/// <summary>
/// Pairs a fruit with its old and new board points.
/// </summary>
public class ShuffleReplacement {
	public Point oldPoint;
	public Fruit fruit;
	public Point newPoint;

	public ShuffleReplacement() {
	}
}
