/*
 * A grid of cells stored row by row with one extra row, plus a direction setting that builds
 * coordinate-mapping delegates. Assigning direction fills the modifier delegates, the rotation
 * angle and the horizontal flag. getAngleBetweenPoints calls these delegates, so direction must be
 * set before it is used. Neighbour lookup, iteration and clone all work from the stored width and
 * height.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Table {
	public delegate Vector2 Vector2Modifier(Vector2 p);
	public delegate Point PointModifier(Point p);
	public delegate Size SizeModifier(int w, int h);

	public int width;
	public int height;
	public Cell[] cells;

	/// <summary>
	/// These delegates are not serialized, so after deserialization they stay empty until direction
	/// is assigned again.
	/// </summary>
	[System.NonSerialized]
	private TableDirection _direction;

	[System.NonSerialized]
	public Vector2Modifier direction_modifier;
	[System.NonSerialized]
	public Vector2Modifier direction_backModifier;
	[System.NonSerialized]
	public Vector2Modifier direction_rotateAnchorPoint;
	[System.NonSerialized]
	public SizeModifier direction_widthHeight;

	public bool direction_horizontal;
	public float direction_rotationAngle;

	public Table(int width_, int height_) {
		width = width_;
		height = height_;

		// The array holds width times (height + 1) cells, which getCell2 can reach with y equal to
		// height.
		int size = width_ * (height_ + 1);

		cells = new Cell[size];
		for (int i = 0; i < size; i++)
			cells[i] = new Cell();
	}

	public TableDirection direction {
		get => _direction;

		set {
			_direction = value;

			// The lambdas capture the table, so they read width and height at call time. For
			// example, with BottomToTop and height 5, the point (2,1) maps to (2,3).
			var table = this;

			if (direction == TableDirection.BottomToTop) {
				direction_modifier = p => new Vector2(p.x, table.height - p.y - 1);
				direction_backModifier = direction_modifier;
				direction_rotateAnchorPoint = p => new Vector2(p.x, -p.y);
				direction_horizontal = false;
				direction_rotationAngle = 180;
			} else if (direction == TableDirection.LeftToRight) {
				// Swaps and mirrors both axes. With width 4 and height 5, (1,2) maps to (2,2), and
				// direction_backModifier maps (2,2) back to (1,2).
				direction_modifier = p => new Vector2(table.height - p.y - 1, table.width - p.x - 1);
				direction_backModifier = p => new Vector2(table.width - p.y - 1, table.height - p.x - 1);
				direction_rotateAnchorPoint = p => new Vector2(-p.y, -p.x);
				direction_horizontal = true;
				direction_rotationAngle = -90;
			} else if (direction == TableDirection.RightToLeft) {
				direction_modifier = p => new Vector2(p.y, p.x);
				direction_backModifier = direction_modifier;
				direction_rotateAnchorPoint = p => new Vector2(p.y, p.x);
				direction_horizontal = true;
				direction_rotationAngle = +90;
			} else {
				direction_modifier = p => p;
				direction_backModifier = direction_modifier;
				direction_rotateAnchorPoint = p => p;
				direction_horizontal = false;
				direction_rotationAngle = 0;
			}

			// Horizontal directions swap the size, so (3,5) becomes a Size of (5,3).
			direction_widthHeight = (w, h) => {
				if (table.direction_horizontal)
					return new Size(h, w);
				else
					return new Size(w, h);
			};
		}
	}

	public float getAngleBetweenPoints(Point a, Point b) {
		// Both points pass through the anchor mapping first, so the angle is measured in the
		// rotated frame.
		var aPoint = new Point(direction_rotateAnchorPoint(a));
		var bPoint = new Point(direction_rotateAnchorPoint(b));
		return aPoint.getYAxisAngleToPoint(bPoint);
	}

	// Получение элемента ячейки
	public Cell getCell2(int x, int y) {
		if (x < 0 || y < 0 || x >= width || y > height)
			return null;

		return cells[y * width + x];
	}

	public Cell getCell(Point p) {
		return getCell2(p.x, p.y);
	}

	public delegate void DelegateForEach(Cell cell, Point point);

	public List<Point> getCellNeighboursPoints(Point p) {
		int x = p.x;
		int y = p.y;

		var result = new List<Point>();
		// Adds up to four orthogonal neighbours inside width by height, in the order x-1, x+1,
		// y+1, y-1, so a corner gets two.
		if (x > 0)
			result.Add(new Point(x - 1, y));

		if (x + 1 < width)
			result.Add(new Point(x + 1, y));

		if (y + 1 < height)
			result.Add(new Point(x, y + 1));

		if (y > 0)
			result.Add(new Point(x, y - 1));

		return result;
	}

	public void forEach(DelegateForEach fn) {
		// Visits columns in the outer loop and rows in the inner loop, covering only y below
		// height.
		for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
				fn(getCell2(x, y), new Point(x, y));
	}

	public Table clone() {
		var result = new Table(width, height);

		var cellsSize = result.cells.Length;

		result.direction_modifier = direction_modifier;
		result.direction_backModifier = direction_backModifier;
		result.direction_rotateAnchorPoint = direction_rotateAnchorPoint;
		result.direction_widthHeight = direction_widthHeight;
		// Setting direction rebuilds all delegates as closures over the clone, replacing the ones
		// assigned just above.
		result.direction = direction;
		
		for (int i = 0; i < cellsSize; i++)
			cells[i].copyTo(result.cells[i]);

		return result;
	}
}
