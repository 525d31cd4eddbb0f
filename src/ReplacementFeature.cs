/*
 * Enables, for a level, the features that the listed replacement types depend on. Chocolate, Gum,
 * Beton, Grate and Spiral each enable the feature of the same name. Striped, super and bomb
 * replacements need nothing. Any other type is ignored.
 */
using System.Collections.Generic;

public class ReplacementPair
{
    public Replacement type;
    /// <summary>
    /// Upper bound on the layer count; Replacement_AlgorithmExtension draws a random count from 1
    /// to this value.
    /// </summary>
    public int layers;

    public ReplacementPair(Replacement type, int layers)
    {
        this.type = type;
        this.layers = layers;
    }
}

public class ReplacementFeature
{
    static void enableOneFeature(LevelInfo self, Replacement type)
    {
        // These three become standard special fruits, so no extra feature is enabled.
        if (type == Replacement.StripedFruit
            || type == Replacement.SuperFruit
            || type == Replacement.Bomb)
        {// пропускаем
        }
        else if (type == Replacement.Chocolate)
        {
            FeatureManager.Instance.enableFeature(self, "Chocolate");
        }
        else if (type == Replacement.Gum)
        {
            FeatureManager.Instance.enableFeature(self, "Gum");
        }
        else if (type == Replacement.Beton)
        {
            FeatureManager.Instance.enableFeature(self, "Beton");
        }
        else if (type == Replacement.Grate)
        {
            FeatureManager.Instance.enableFeature(self, "Grate");
        }
        else if (type == Replacement.Spiral)
        {
            FeatureManager.Instance.enableFeature(self, "Spiral");
        }
    }

    public static void enableFeature(LevelInfo self, List<ReplacementPair> list)
    {
        foreach (var pair in list)
        {
            enableOneFeature(self, pair.type);
        }
    }
}
