/// <summary>
/// A mutable integer width and height pair; both default to zero.
/// </summary>
public struct Size {
	public int width;
	public int height;
	public Size(int width = 0, int height = 0) {
		this.width = width;
		this.height = height;
	}
}
