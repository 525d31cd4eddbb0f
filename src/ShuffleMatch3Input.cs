/// <summary>
/// Input base class whose four virtual hooks are empty, so subclasses override only what they need.
/// </summary>
public class ShuffleMatch3Input : UserInput
{
	public virtual void setGameManager(ShuffleMatch3Core newManager)
	{
	}

	public virtual void disableSwipe()
	{
	}

	public virtual void enableSwipe()
	{
	}

	public virtual void init(AnimationInterface newAnimation)
	{
	}
}
