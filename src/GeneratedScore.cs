/*
 * Generated table of the level collections (src/Resources/collections/json/colN): the collections
 * with their level ranges, the hard levels and the star scores of every level (index = level id - 1).
 */
using System.Collections.Generic;

public static class GeneratedScore
{
    public static readonly IEnumerable<CollectionShort> Collections = new List<CollectionShort>
    {
        new CollectionShort(1, null, 1, 10),
    };

    public static readonly IEnumerable<int> HardLevels = new List<int> { 10 };

    public static readonly int[][] Scores =
    {
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
    };
}
