/*
 * Carries the isSwipeFrom flag and the swipe's target point pointer.
 */
using Sources.common.gameLevel;

public class SwipeTaskArgument
{
	public bool isSwipeFrom;

	public PointPtr swipeToPointPtr;
}
