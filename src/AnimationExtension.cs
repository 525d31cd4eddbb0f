/*
 * Base classes for the view side. AnimationExtension is a set of empty hooks whose sound and
 * animation getters return null. AnimationInterface is a Unity component whose virtual methods do
 * nothing until a subclass overrides them. Algorithm passes its collected AnimationExtension list
 * to AnimationInterface.registerExtensions when an animation is attached, and subclasses decide
 * how to use it.
 */
using System.Collections.Generic;

public class DragonBonesClipWrap
{
	public DragonBones.Unity.DragonBonesClip clip;
	public float timeAfterRemove = 0;
}

public class AnimationExtension
{
	public AnimationExtension()
	{}

	public virtual void setAnimation(AnimationInterface animation)
	{}

	public virtual void init()
	{}

	public virtual void registerStateListeners(StateRouter router)
	{}

	public virtual List<FruitSound> getDetonateFruitSounds()
	{
		return null;
	}

	public virtual List<FruitSound> getCreateFruitSounds()
	{
		return null;
	}

	public virtual List<FruitAnimation> getDetonateFruitAnimations()
	{
		return null;
	}
}

public class AnimationInterface : UnityEngine.MonoBehaviour
{
	public SignalVoid signalAnimationStarted = new SignalVoid();
	public SignalVoid signalAnimationFinished = new SignalVoid();

	public virtual void setTable(Table table, LevelInfo level)
	{

	}

	public virtual void registerExtensions(List<AnimationExtension> extensions)
	{
		
	}

	public virtual void init()
	{}

	public virtual void setAnimationEndCallback(CallbackVoid callback)
	{
		
	}

	public virtual void setGameStatus(GameStatus status)
	{
		
	}

	public virtual void setContentSize(Size size)
	{
	}

	public virtual void addStateChange(StateChange state_change)
	{
	}
	

	public virtual void addScoreSolver(int score)
	{
		
	}

	/// <summary>
	/// Passes each change, in list order, through the virtual addStateChange, so a subclass
	/// override receives them one at a time.
	/// </summary>
	public void addStateChanges(List<StateChange> state_changes)
	{
		foreach (StateChange state in state_changes) {
			addStateChange(state);
		}
	}

	public virtual void startAnimation()
	{
	}

	public virtual void showHint()
	{
	}

	public virtual void showTableDirectionAnimation()
	{
	}

	public virtual void setHintInfo(GameMove info)
	{
	}

	/// <summary>
	/// By default every screen position maps to point (0, 0).
	/// </summary>
	public virtual Point getTouchPoint(UnityEngine.Vector2 vec)
	{
		return new Point(0, 0);
	}

	public virtual void setClickPoint(PointPtr point)
	{
	}
}
