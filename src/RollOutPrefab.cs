/// <summary>
/// Adds no members to Layers_Prefab; it exists only as a separate type.
/// </summary>
public class RollOutPrefab : Layers_Prefab
{
    public RollOutPrefab()
    {
    }
}
