/*
 * Turns press and drag events into table clicks and one-cell swipes. Tracking pauses when an
 * animation starts and resumes when it ends, provided startTrackingTouch has been called at least
 * once. A press on an allowed cell records that cell as the start. Releasing on the same cell
 * clicks it, while dragging or releasing elsewhere swipes toward the neighbour in the moved
 * direction, unless swipes are disabled. setGameManager subscribes to _animation's signals, so
 * init must come first.
 */
using System.Collections.Generic;
using UnityEngine;


public class MouseInput : ShuffleMatch3Input {
	private	AnimationInterface	_animation;
	private	bool				_is_tracking_touch;
	private	bool				_allow_tracking_touch;

	private	bool 				is_touch_active;
	/// <summary>
	/// When non-null, only these points accept touches, in addition to the canClickOnPoint check.
	/// </summary>
	private	List<Point>			only_swipe_points;

	private	Point				touch_start_cordinates;
	private	bool				only_click;

	private	ShuffleMatch3Core		manager;

	private	Transform			_transform;

	public override void init(AnimationInterface newAnimation) {
		_animation		= newAnimation;
		_transform		= transform;
	}

	public override void setGameManager(ShuffleMatch3Core newManager) {
		manager	= newManager;

		_animation.signalAnimationStarted.AddListener(onAnimationStart);
		_animation.signalAnimationFinished.AddListener(onAnimationEnd);
	}

	public override void startTrackingTouch() {
		_allow_tracking_touch	= true;
		_is_tracking_touch		= true;
	}

	public override void stopTrackingTouch() {
		_is_tracking_touch		= false;
	}

	// Handlers -----------------------------------------------------------------
	
	void onAnimationStart() {
		stopTrackingTouch();

		// disableSwipe therefore lasts only until the next animation begins.
		only_click				= false;
	}

	void onAnimationEnd() {
		// stopTrackingTouch leaves _allow_tracking_touch set, so tracking resumes at the next
		// animation end even after an explicit stop.
		if (_allow_tracking_touch) {
			startTrackingTouch();
		}
	}

	void OnPress(bool pressed) {
		if (_is_tracking_touch) {
			if (pressed) {
				if (!is_touch_active) {
					touchStarted();
				}
			}
			else {
				if (is_touch_active) {
					touchEnded();
				}
			}
		}
	}

	void OnDrag(Vector2 delta) {
		if (_is_tracking_touch && is_touch_active) {
			touchMoved(false);
		}
	}

	// Touch --------------------------------------------------------------------

	Point getTouchPoint() {
		// The last touch world position is brought into this transform's local space before the
		// animation maps it to a table point.
		Vector3		screenPos		= UICamera.lastWorldPosition;
		Vector3		localPos		= _transform.InverseTransformPoint(screenPos);
		Vector2		pos				= new Vector2(localPos.x, localPos.y);
		return 		_animation.getTouchPoint(pos);
	}

	void touchStarted() {
		Point p = getTouchPoint();
		
		if (isXYInsideTable(p)) {
			touch_start_cordinates	= p;
			is_touch_active			= true;
		}
	}

	bool isXYInsideTable(Point p) {
        if (only_swipe_points != null) {
            bool	flag	= false;

            foreach(Point _p in only_swipe_points) {
                if (_p.x == p.x && _p.y == p.y) {
                    flag	= true;
                }
            }

            if (!flag) {
                return false;
            }
        }

        return manager.input.canClickOnPoint(p);
    }

	void touchMoved(bool finish) {
		Point	p		= getTouchPoint();

		if (isXYInsideTable(p)) {
			Point	s1	= touch_start_cordinates;

			if (finish && p.x == s1.x && p.y == s1.y) {
				manager.input.click(new PointPtr(p));
				is_touch_active = false;
			}
			else {
				if (!only_click) {
					int		dx		= p.x - s1.x;
					int		dy		= p.y - s1.y;
					bool	new_swipe 	= false;

					PointPtr	second	= null;

					// Horizontal movement wins: a start of (2,3) dragged to (4,5) gives dx 2,
					// clamped to 1, so the target is (3,3).
					if (dx != 0) {
						dx = dx > 0 ? 1 : -1;

						second				= new PointPtr(s1.x + dx, s1.y);
						new_swipe			= true;
					}
					else if (dy != 0) {
						dy = dy > 0 ? 1 : -1;

						second				= new PointPtr(s1.x, s1.y + dy);
						new_swipe			= true;
					}

					// If the neighbour is not allowed, the touch stays active, so a later drag can
					// still swipe.
					if (new_swipe && isXYInsideTable(second)) {
						manager.swipe.swipe(touch_start_cordinates, second);
						is_touch_active = false;
					}
				}
			}
		}
		else {
			// Moving onto a disallowed point cancels the touch.
			is_touch_active = false;
		}

	}

	void touchEnded() {
		touchMoved(true);
		is_touch_active	= false;
	}

	public override void disableSwipe() {
		only_click = true;
	}
	
	public override void enableSwipe() {
		only_click = false;
	}

    public void setOnlySwipePoints(List<Point> points) {
        only_swipe_points = points;
    }
	
	public void destroy() {
		stopTrackingTouch();

		_animation	= null;
		manager		= null;
	}

}
