/// <summary>
/// Detonate info for line fruits: the line direction, a propagation time that defaults to 80, and
/// flags for the line-bomb blink and centre effects.
/// </summary>
class LineDetonationInfo : Default_DetonateInfo
{
    public int lineDirection;
    public int linePropagationTime = 80;
    public bool shouldPlayLineBombBlink;

    public bool shouldPlayLineBombCenter;
}
