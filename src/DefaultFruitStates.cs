/// <summary>
/// Shared ids of the fruit animation states passed to StateChange.create. Every field is static and
/// mutable, and each holds 0 until it is assigned, so the ids must be set before any detonation
/// animates.
/// </summary>
public class DefaultFruitStates
{
    public static int DetonateNormal;
    public static int DetonateLine;
    public static int BoosterAnimation;
    public static int LineBoosterAnimation;
    public static int DetonateBomb1;
    public static int DetonateBomb2;
    public static int DetonateSuperCenter;
    public static int DetonateSuperReplace;
    public static int DetonateFromSuperRay;
    public static int DetonateFromSuperRadiance;
    public static int DetonateFromSuperPulse;
    public static int DetonateFromSuperDisappear;
    public static int DetonateXFour;
    public static int PlaceBonusFruit;

    public static int Tag_Detonate = 0;
}
