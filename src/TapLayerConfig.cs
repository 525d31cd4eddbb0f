/*
 * Pairs a spawn code with the fruits a tap of that code may produce; probability is the shared
 * chance per spawn.
 */
using System.Collections.Generic;

public class TapLayerConfig
{
    public const float probability = 0.2f;

    public int spawnType;
    public List<Fruit> possibleFruits = new List<Fruit>();

    public TapLayerConfig(int fruitSpawnType, List<Fruit> possibleFruits)
    {
        spawnType = fruitSpawnType;
        this.possibleFruits = possibleFruits;
    }
}
