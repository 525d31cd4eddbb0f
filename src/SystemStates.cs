/// <summary>
/// Holds one public integer constant, AnimationEnd, with the value 1.
/// </summary>
public class SystemStates {
	/// <summary>
	/// Being const, the value 1 is copied into each caller when compiled.
	/// </summary>
	public const int AnimationEnd = 1;
}
