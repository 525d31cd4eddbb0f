/// <summary>
/// Holds a per-level layer count, starting at zero, and a feature flag that defaults to true.
/// </summary>
public class LayersLevelInfo {
	public int layersOnLevel = 0;
    public bool hasFeature = true;
}
