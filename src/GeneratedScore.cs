/*
 * Generated table of the level collections (src/Resources/collections/json/colN): the collections
 * with their level ranges, the hard levels and the star scores of every level (index = level id - 1).
 */
using System.Collections.Generic;

/// <summary>
/// Static tables with no logic. Collections and HardLevels use level ids counted from 1, while
/// Scores uses a 0-based index: level id n reads Scores[n - 1]. An id beyond the table's rows
/// throws IndexOutOfRangeException.
/// </summary>
public static class GeneratedScore
{
    /// <summary>
    /// Eight collections of 20 levels each, numbered 1 to 8. Their third and fourth arguments give
    /// back-to-back ranges covering levels 1 to 160 with no gap: collection 3 is 41 to 60, so level
    /// 45 falls in it. The second argument is null in every entry.
    /// </summary>
    public static readonly IEnumerable<CollectionShort> Collections = new List<CollectionShort>
    {
        new CollectionShort(1, null, 1, 20),
        new CollectionShort(2, null, 21, 40),
        new CollectionShort(3, null, 41, 60),
        new CollectionShort(4, null, 61, 80),
        new CollectionShort(5, null, 81, 100),
        new CollectionShort(6, null, 101, 120),
        new CollectionShort(7, null, 121, 140),
        new CollectionShort(8, null, 141, 160),
    };

    /// <summary>
    /// Sixteen ids, every tenth level from 10 to 160, which puts two in each collection, its tenth
    /// and its last level: for example, 50 and 60 in collection 3. It is typed as IEnumerable, so a
    /// lookup here is a linear scan.
    /// </summary>
    public static readonly IEnumerable<int> HardLevels = new List<int> { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160 };

    /// <summary>
    /// One row per level, in level order, each holding three rising values, one per star, which are
    /// 30, 60 and 90 in every row. Level 1 reads row 0, and level 21, the first of collection 2,
    /// reads row 20. A score of 70 on any level reaches the second value but not the third.
    /// </summary>
    public static readonly int[][] Scores =
    {
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
        new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 }, new[] { 30, 60, 90 },
    };
}
