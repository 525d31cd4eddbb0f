/*
 * Base class for scripted in-level tutorials. Subclasses build Tutorial overlays with
 * createMoveOverlay or createCircleOverlay and pass them to showMoveOverlay. For a move,
 * showMoveOverlay also shows the hint and limits input to that swipe. addOverlay hides the
 * previous overlay before storing the next, so at most one is active at a time. skip and passed
 * both lead to onEnd, which the ended flag lets run only once: it unblocks the UI, clears the
 * overlay, the swipe limit and the hint arrow, then calls the onEndAdditionalAction hook.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelTutorial
{
	protected LevelScene level_scene;
	protected TutorialStatus tutorial_status;
	protected Tutorial active_overlay;
	/// <summary>
	/// Set once by onEnd. It stops onEnd from running again and makes hideOverlay do nothing after
	/// the end.
	/// </summary>
	protected bool ended;

	protected LevelTutorial(string id, LevelScene scene)
	{
		level_scene = scene;
		tutorial_status = new TutorialStatus(id);
	}

	protected void skip()
	{
		onEnd();
	}

	protected void passed()
	{
		// Marks the status finished as passed first, so the fullTutorialSkipped call inside onEnd
		// returns early and records no skip.
		tutorial_status.fullTutorialPassed();
		onEnd();
	}

	protected void onEnd()
	{
		if (ended)
		{
			return;
		}
		level_scene.unblockUI();
		tutorial_status.fullTutorialSkipped();
		ended = true;
		// Null only hides the current overlay, because addOverlay stores nothing for null.
		addOverlay(null);
		level_scene.user_input.setOnlySwipePoints(null);
		level_scene._animation.removeHintArrow();
		onEndAdditionalAction();
		Statistics2.logFlowPoint("TutorialFinished", tutorial_status.tutorialId);
	}

	protected void showMoveOverlay(Tutorial tutorial, GameMove move = null)
	{
		addOverlay(tutorial);
		if (move != null)
		{
			level_scene._animation.setHintInfo(move);
			level_scene._animation.showHint(true);
			// Input is limited to the swipe cell and its destination, so the player can make only
			// the shown move.
			List<Point> swipePoints = new List<Point>();
			swipePoints.Add(move.swipe);
			swipePoints.Add(move.to);
			level_scene.user_input.setOnlySwipePoints(swipePoints);
		}
		else
		{
			level_scene._animation.setHintInfo(null);
			level_scene.user_input.setOnlySwipePoints(null);
		}
	}

	protected void showNextMove()
	{
		level_scene.manager.findMoves.findPossibleMoves();
		level_scene._animation.showHint(true);
	}

	protected Tutorial createMoveOverlay(string text, GameMove move, TutorialConfig tutorialConfig)
	{
		List<Point> points = new List<Point>();
		points.Add(move.swipe);
		points.Add(move.to);
		// The swipe, destination, detonated and optional highlighted cells all go to
		// prepareTutorialOverlay as the cells to show through the overlay.
		points.AddRange(move.detonate);
		if (move.highlight != null)
		{
			points.AddRange(move.highlight);
		}
		Tutorial tutorial = Tutorial.createWithConfig(level_scene, level_scene.levelTutorialTableMove, tutorialConfig);
		tutorial.tutorialText = text;
		level_scene.prepareTutorialOverlay(tutorial.tableRenderer, points);
		return tutorial;
	}

	public static Vector2 getCenterPosition(GameScene scene, GameObject obj)
	{
		Vector3 worldPosition = obj.transform.position;
		// Converts the world position into the scene's local space, the same space used for arrow
		// positions and clip centres.
		Vector3 localPosition = scene.transform.InverseTransformPoint(worldPosition);
		return new Vector2(localPosition.x, localPosition.y);
	}

	protected Vector2 getCenterPosition(GameObject obj)
	{
		return getCenterPosition(level_scene, obj);
	}

	protected Vector2 getPointPosition(Point p)
	{
		Vector2 worldPosition = level_scene._animation.tablePointToRealWorldSpace((Vector2)p);
		Vector3 localPosition = level_scene.transform.InverseTransformPoint(new Vector3(worldPosition.x, worldPosition.y, 0f));
		return new Vector2(localPosition.x, localPosition.y);
	}

	public static Tutorial createCircleOverlayStatic(ISceneLayer scene, GameObject prefab, string text, LevelTutorial.CircleConfig circleConfig, TutorialConfig tutorialConfig)
	{
		Tutorial tutorial = Tutorial.createWithConfig(scene, prefab, tutorialConfig);
		tutorial.tutorialText = text;
		UIPanel panel = tutorial.overlay.uipanel;
		// Width and height are diameters. For example, radius (95, 95) gives a 190 by 190 region
		// centred on center.
		panel.baseClipRegion = new Vector4(circleConfig.center.x, circleConfig.center.y, circleConfig.radius.x * 2f, circleConfig.radius.y * 2f);
		return tutorial;
	}

	protected Tutorial createCircleOverlay(string text, LevelTutorial.CircleConfig circleConfig, TutorialConfig tutorialConfig)
	{
		return createCircleOverlayStatic(level_scene, level_scene.levelTutorialCircle, text, circleConfig, tutorialConfig);
	}

	protected void hideOverlay()
	{
		if (!ended)
		{
			addOverlay(null);
		}
	}

	protected void addOverlay(Tutorial overlay)
	{
		// hide starts the old overlay's fade-out and later self-destruction, and the reference is
		// dropped at once.
		if (active_overlay != null)
		{
			active_overlay.hide();
			active_overlay = null;
		}
		if (overlay != null)
		{
			active_overlay = overlay;
		}
	}

	protected virtual void onEndAdditionalAction()
	{
	}

	public class CircleConfig
	{
		public readonly Vector2 center;
		public readonly Vector2 radius;

		private CircleConfig(Vector2 center, Vector2 radius)
		{
			this.center = center;
			this.radius = radius;
		}

		/// <summary>
		/// A circle is an oval with the same radius on both axes.
		/// </summary>
		public static LevelTutorial.CircleConfig createCircle(Vector2 center, float radius)
		{
			return new LevelTutorial.CircleConfig(center, new Vector2(radius, radius));
		}

		public static LevelTutorial.CircleConfig createOval(Vector2 center, Vector2 radius)
		{
			return new LevelTutorial.CircleConfig(center, radius);
		}
	}
}
