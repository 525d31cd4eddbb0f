/// <summary>
/// A mutable class point; Line intersection returns one or null, and it converts to Point.
/// </summary>
public class PointPtr {
	public int x;
	public int y;

	public PointPtr(int x = 0, int y = 0) {
		this.x = x;
		this.y = y;
	}

	public PointPtr(Point p) {
		x = p.x;
		y = p.y;
	}

	public static implicit operator Point(PointPtr p) {
		return new Point(p.x, p.y);
	}
}
