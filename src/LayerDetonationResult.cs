/// <summary>
/// Layer detonation outcome; by default the layer is removed and propagation blocked.
/// </summary>
public class LayerDetonationResult {
	public bool allowPropagation = false;
	public int layerId;
	public bool layerRemoved = true;

	public LayerDetonationResult(int layer_id) {
		this.layerId = layer_id;
	}
}
