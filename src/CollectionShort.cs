/*
 * Identifies a collection and its inclusive level range; the country argument of the second
 * constructor is not stored.
 */
using UnityEngine;

public class CollectionShort : JSONSupport
{
    public int id;
    public int firstLevel, lastLevel;

    public CollectionShort()
    {

    }

    public CollectionShort(int id, string country, int first_level, int last_level)
    {
        this.id = id;
        this.firstLevel = first_level;
        this.lastLevel = last_level;
    }
}
