/// <summary>
/// Tracks a tutorial's id, its current step (starting at 1) and a finished flag. Whichever of
/// fullTutorialPassed or fullTutorialSkipped comes first sets the flag, and later calls to either
/// do nothing. startTutorial and _endTutorial have empty bodies, so moveToStep only changes the
/// step.
/// </summary>
public class TutorialStatus
{
	private bool finished;
	public readonly string tutorialId;
	/// <summary>
	/// Read by the level tutorials' animation handlers; only moveToStep changes it.
	/// </summary>
	private int active_step = 1;

	public TutorialStatus(string tutorial_id)
	{
		tutorialId = tutorial_id;
	}

	public void startTutorial()
	{
	}

	public int getStep()
	{
		return active_step;
	}

	private void _endTutorial(TutorialState result)
	{
	}

	public void moveToStep(int id)
	{
		_endTutorial(TutorialState.Passed);
		active_step = id;
	}

	public void fullTutorialPassed()
	{
		if (finished)
		{
			return;
		}
		finished = true;
		_endTutorial(TutorialState.Passed);
	}

	public void fullTutorialSkipped()
	{
		if (finished)
		{
			return;
		}
		finished = true;
		_endTutorial(TutorialState.Skipped);
	}
}
