/// <summary>
/// Score accumulated at one point, and the fruit that sets its color.
/// </summary>
public class ScorePoint {
	public Point point;
	public Fruit colorFromFruit;
	public int score;

	public ScorePoint(){
	}
}
