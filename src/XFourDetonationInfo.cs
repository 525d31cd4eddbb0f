/// <summary>
/// Detonation payload that adds a fly-to point, a fly time and a detonate time.
/// </summary>
internal class XFourDetonationInfo : Default_DetonateInfo
{
    public PointPtr flyTo;
    public int flyTime;
    public int detonateTime;
}
