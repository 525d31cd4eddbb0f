/// <summary>
/// Lets a beton layer be cleared by a direct hit, but by a neighbouring detonation only when the
/// detonating figure's main color at that point matches this beton's color.
/// </summary>
public class ColorBeton_AlgorithmExtension : Layers_AlgorithmExtension
{
	public ColorBeton_AlgorithmExtension(StandartLayers.Config config, int color) : base(config)
	{
		this.color = color;
	}

	public override bool canLayerDetonate(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		if (!is_neighboor)
		{
			return true;
		}
		
		return info.isMainFigureColor(point, color);
	}

	private readonly int color;
}
