/// <summary>
/// When a layer of this kind is fully removed from a cell, it adds one RollOut layer at the same
/// point through the RollOut extension, which init fetches by its published id. If that extension
/// is absent, the removal has no follow-up.
/// </summary>
public class RollOutCreator_AlgorithmExtension : Layers_AlgorithmExtension
{
    private RollOutAlgorithmExtension rollOutAlgorithmExtension;

    public RollOutCreator_AlgorithmExtension(StandartLayers.Config config) : base(config)
    {
    }

    public override void init()
    {
        base.init();
        rollOutAlgorithmExtension = algorithm.getExtension<RollOutAlgorithmExtension>(RollOutFeature.AlgorithmExtensionId);
    }

    protected override void onLayerRemoved(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor, int remaining)
    {
        if (remaining <= 0 && rollOutAlgorithmExtension != null)
        {
            rollOutAlgorithmExtension.addLayerSinglePoint(delay, info, point, cell, 1, false, true);
        }
    }
}
