/// <summary>
/// Blocks removal of a multi-cell object while any of its cells still has the cover layer above 0;
/// cells outside the table are skipped. Example: a 2x2 object with one covered cell is kept until
/// that cover is gone.
/// </summary>
public class FindUnderBig_AlgorithmExtension : Layers_AlgorithmExtension
{
	public FindUnderBig_AlgorithmExtension(StandartLayers.Config config, int top_layer) : base(config)
	{
		layerId = this.config.layerInfo.layerId;
		topLayerId = top_layer;
	}

	protected override bool canRemoveMultiLayer(int delay, FigureDetonation info, Point point, Cell cell, MultiLayer layer, bool is_neighboor)
	{
		Table table = algorithm.table;
		bool result = true;
		
		foreach (Point point2 in layer.points)
		{
			Cell cell2 = table.getCell(point2);
			if (cell2 != null && cell2.getLayer(topLayerId) > 0)
			{
				result = false;
			}
		}
		
		return result;
	}

	protected int layerId;

	private readonly int topLayerId;
}
