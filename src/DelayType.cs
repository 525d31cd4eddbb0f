/*
 * Values of Fruit.delayedDetonation: NONE = no detonation pending.
 */
public static class DelayType
{
    public const int NONE = 0;
}
