/// <summary>
/// Describes a fruit to create: color, type, direction, or the original color.
/// </summary>
public class NewFruitTypeInfo {
	public bool useOriginalFruitColor;
	public int color;
	public int type;
	public int lineDirection;
	public NewFruitTypeInfo() {
	}
}
