/// <summary>
/// Mystery fruit extension: init looks up the replacement extension by the shared id. Each
/// detonation of the fruit is then passed to that extension's applyReplacement. The lookup requires
/// both extensions to be in the same algorithm.
/// </summary>
public class MysteryCell_AlgorithmExtension : CustomFruit_AlgorithmExtension
{
    private readonly int replacementExtensionId;

    private Replacement_AlgorithmExtension replacementExtension;

    public MysteryCell_AlgorithmExtension(CustomFruit_Config config, int replacementExtensionId) : base(config)
    {
        this.replacementExtensionId = replacementExtensionId;
    }

    public override void init()
    {
        base.init();
        replacementExtension = algorithm.getExtension<Replacement_AlgorithmExtension>(replacementExtensionId);
    }

    protected override bool onFruitDetonated(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
    {
        replacementExtension.applyReplacement(delay, info, point, cell);
        // Returns false after every replacement. The base's handling of this fruit is overridden
        // entirely.
        return false;
    }
}
