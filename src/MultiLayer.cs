/*
 * Records a group of board points that share a layer count, and each instance takes its ID from a
 * static counter. Cloning copies the point list and keeps the ID, so a cloned dictionary holds
 * independent copies with matching IDs.
 */
using System.Collections.Generic;

public class MultiLayer {
	private static int NextID = 1;

	public List<Point> points;
	public int layers;
	public int lastDetonationId;
	public int ID;
	public MultiLayer() {
		ID = NextID++;
	}

	public void readPointsFromJSON(JSONArray js_points){
		// Each entry is [x, y], and the list is replaced rather than appended to.
		points = new List<Point>();
		int length = js_points.Count;
		for (int i = 0; i < length; i++) {
			JSONArray point = js_points.getArray(i);
			points.Add(new Point(point.getInt(0), point.getInt(1)));
		}
	}

	private MultiLayer clone() {
		// The initializer still calls the constructor, so each clone consumes a NextID value
		// before its ID is overwritten.
		return new MultiLayer {
				points = new List<Point>(this.points),
				ID = this.ID,
				lastDetonationId = this.lastDetonationId,
				layers = this.layers
			};
	}

	public static Dictionary<int, MultiLayer> cloneDictionary(Dictionary<int, MultiLayer> orig) {
		Dictionary<int, MultiLayer> result = new Dictionary<int, MultiLayer>();
		foreach (var layer_pair in orig) {
			int id = layer_pair.Key;
			MultiLayer layer = layer_pair.Value;
			result[id] = layer.clone();
		}
		return result;
	}
}
