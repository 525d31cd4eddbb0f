using System.Collections.Generic;
using System;
public class FigureDetonation {

	private static int _id = 1;
	public int detonationId;
	public Figure figure;//is used to get detonation points and some other staff

	public bool waitUntilMovedownDoneBeforeDetonation;

	//List of points we end with after complete detonation
	public List<Point> figurePoints;
	public List<Point> processedPoints = new List<Point>();

	//List of neighbour points we end with after complete detonation
	public List<Point> processedNeigboors = new List<Point>();

	public Dictionary<Point, ScorePoint> scores = new Dictionary<Point, ScorePoint>();
	public Dictionary<Point, List<StateChange>> animationActions = new Dictionary<Point, List<StateChange>>();//Explosion animation

	public Dictionary<Point, int> nearbyDelay = new Dictionary<Point, int>();

	public Dictionary<Point, Fruit> replaceFruitsDuringDetonation = new Dictionary<Point, Fruit>();//If we need to put some other fruits in the point on the start we can use thiss

	private Dictionary<Point, Cell> detonatedTopLayersBeforeDetonationField;
	public Dictionary<Point, Cell> detonatedTopLayersBeforeDetonation { //for all processed nearby points we save the top layer before detonation
		get {
			return detonatedTopLayersBeforeDetonationField != null ? detonatedTopLayersBeforeDetonationField : (detonatedTopLayersBeforeDetonationField = new Dictionary<Point, Cell>());
		}
	}

	private readonly Dictionary<int, System.Object> extensionInfo = new Dictionary<int, System.Object>();
	private static int nextExtensionId = 0;

	public Point figureCenter;
	public int figureScore;
	public Fruit figureCenterFruit;

	/**
	 * This field contains all locked points, the value is lock ID
	 * If points used during expansion detonation, these points are not used during this expansion
	 * If points are LAST used during calcfigure, these points are not used according rules
	 */
	public Dictionary<Point, int> pointLocks = new Dictionary<Point, int>();
	private int NextExpansionId = 1;
	public static int getExtensionId() {
		int id = nextExtensionId;
		nextExtensionId++;
		return id;
	}

	public T getExtensionInfo<T>(int id) where T : class, new() {
		if (!extensionInfo.ContainsKey(id)) {
			extensionInfo[id] = new T();
		}
		return extensionInfo[id] as T;
	}

	public FigureDetonation(Figure figure) {
		detonationId = _id++;
		this.figure = figure;

		figurePoints = Figure.getPointsInFigure(figure);
		figureCenter = Figure.getFigureCenter(figure);
	}

	public static FigureDetonation createFromPoint(Point p) {
		FigureDetonation result = new FigureDetonation(Figure.createFromPoint(p, 0));
		return result;
	}

	public static FigureDetonation createEmpty() {
		return createFromPoint(new Point(-1000, -1000));
	}

	/**
	 * Checks whether the color is the main color of the figure
	 */
	public bool isMainFigureColor(Point p, int color) {
		if (this.figure != null && this.figure.mainColor == color) {
			return true;
		}
		return false;
	}

	public bool isPointLocked(Point p, int lock_id) {
		if (pointLocks.ContainsKey(p)) {
			return pointLocks[p] != lock_id;
		}
		return false;
	}

	public bool isPointInDetonation(Point p) {
		if (nearbyDelay.ContainsKey(p)) {
			return true;
		}
		if (this.isProcessed(p)) {
			return true;
		}
		if (this.figurePoints.Contains(p)) {
			return true;
		}
		return false;
	}

	public void addAnimationAction(Point p, StateChange action) {
		action.detonationId = detonationId;
		if (!animationActions.ContainsKey(p)) {
			animationActions[p] = new List<StateChange>();
		}
		animationActions[p].Add(action);
	}

	public ScorePoint getPointScore(Point p) {
		if (scores.ContainsKey(p)) {
			return scores[p];
		}
		return null;
	}

	public Fruit getReplacementFruit(Point p) {
		if (replaceFruitsDuringDetonation.ContainsKey(p)) {
			return replaceFruitsDuringDetonation[p];
		}
		return null;
	}

	public void addPointScore(Point p, int score, Fruit color) {
		ScorePoint result = getPointScore(p);
		if (result == null) {
			result = new ScorePoint();
			result.point = p;
		}
		result.score = result.score + score;
		if (result.colorFromFruit == null) {//Save the first color ever, first here the biggest
			result.colorFromFruit = color;
		}

		scores[p] = result;
	}

	public void addFigureScore(int score) {
		figureScore += score;
	}

	public float getNearbyDelay(Point p) {
		if (nearbyDelay.ContainsKey(p)) {
			return nearbyDelay[p];
		}
		return 9e+07f;
	}

	public void setNearbyDelayPoint(Point p, int delay) {
		float current_delay = getNearbyDelay(p);
		if (delay < current_delay) {
			nearbyDelay[p] = delay;
		}
	}

	public bool isProcessed(Point p) {
		return processedPoints.Contains(p);
	}

	public void markProcessed(Point p) {
		this.processedPoints.Add(p);
	}

	public void setNearbyDelay(List<Point> points, int delay) {
		foreach (Point p in points) {
			setNearbyDelayPoint(p, delay);
		}
	}

	public List<StateChange> getAllAnimationTasks() {
		List<StateChange> result = new List<StateChange>();
		foreach (List<StateChange> tasks in animationActions.Values) {
			result.AddRange(tasks);
		}
		return result;
	}

	public int lockExpansionPoints(IEnumerable<Point> points) {
		int id = NextExpansionId++;
		foreach (Point p in points) {
			if (!pointLocks.ContainsKey(p)) {
				pointLocks[p] = id;
			}
		}
		return id;
	}
}
