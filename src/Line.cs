/*
 * Represents an axis-aligned run of grid cells whose inclusive endpoints may be stored in either
 * direction. Helpers treat the line as vertical when both ends share x and as horizontal
 * otherwise, so a single-cell line counts as vertical in size, forEach and isPointInLine.
 * getIntersection orders a pair so the horizontal line comes first, then checks whether the other
 * one crosses it, returning a PointPtr or null.
 */
using System;

public class Line {

	public Point begin;
	public Point end;


	protected Line() {
	}

	public Line(Point begin, Point end) {
		this.begin = begin;
		this.end = end;
	}

	public int size() {
		int size = 0;
		if (this.begin.x == this.end.x) {//vertical line
			// The count is inclusive: (2,1)-(2,4) gives 4 cells.
			size = Math.Abs(this.end.y - this.begin.y) + 1;
		} else {//horizontal line
			size = Math.Abs(this.end.x - this.begin.x) + 1;
		}
		return size;
	}

	public void forEach(CallbackPoint fn) {
		//Vertical lines
		if (begin.x == end.x) {
			int x = begin.x;
			// Taking min and max makes a reversed line visit the same cells, in ascending order.
			int minY = Math.Min(begin.y, end.y);
			int maxY = Math.Max(begin.y, end.y);
			for (int y = minY; y <= maxY; y++) {
				fn(new Point(x, y));
			}
		} else {//Horizontal lines
			int y = begin.y;
			int minX = Math.Min(begin.x, end.x);
			int maxX = Math.Max(begin.x, end.x);
			for (int x = minX; x <= maxX; x++) {
				fn(new Point(x, y));
			}
		}
	}

	public int getMinY() {
		return Math.Min(begin.y, end.y);
	}

	public static bool isLine(Line line) {
		return line.begin.x == line.end.x || line.begin.y == line.end.y;
	}

	public static Point getLineCenter(Line line) {
		// Integer division truncates: (0,4)-(3,4) gives (1,4).
		return new Point((line.begin.x + line.end.x) / 2, (line.begin.y + line.end.y) / 2);
	}

	//The first line should be horizontal
	private static PointPtr getIntersectionHV(Line l1, Line l2) {
		// A single-cell line passes both orientation tests, so two single cells never intersect,
		// and a single cell never intersects a horizontal line.
		if (l1.begin.x == l1.end.x && l2.begin.x == l2.end.x) {//both vertical
			return null;
		}
		if (l1.begin.y == l1.end.y && l2.begin.y == l2.end.y) {//the same line
			return null;
		}

		Assert.assert(l1.begin.y == l1.end.y);//Horizontal

		// The bounds test expects l1.begin.x <= l1.end.x and l2.begin.y <= l2.end.y, as
		// normalizeLine produces; reversed lines give null here.
		if (l1.begin.y == l1.end.y && 
			l2.begin.x >= l1.begin.x &&
			l2.begin.x <= l1.end.x &&
			l2.begin.y <= l1.begin.y &&
			l2.end.y >= l1.begin.y) {

			// Each branch yields l2's x on l1's row: (0,4)-(4,4) with (2,1)-(2,6) gives (2,4).
			if (l2.begin.y == l1.begin.y) {
				return new PointPtr(l2.begin.x, l2.begin.y);
			} else if (l1.begin.y == l2.end.y) {
				return new PointPtr(l2.begin.x, l2.end.y);
			} else {
				return new PointPtr(l2.begin.x, l1.end.y);
			}
		}
		return null;
	}

	//Works only for connected lines
	public static PointPtr getIntersection(Line l1, Line l2) {
		if (l1.begin.y == l1.end.y) {
			return getIntersectionHV(l1, l2);//l1 is horizontal
		}
		return getIntersectionHV(l2, l1);//l1 is vertical, change places
	}

	//{x: 0, y: 4} {x: 4, y: 4} -> {x: 0, y: 4} {x: 4, y: 4};
	//{x: 4, y: 3} {x: 5, y: 5} -> {x: 4, y: 3} {x: 5, y: 5};
	public static Line normalizeLine(Line rectangle) {
		int minX = rectangle.begin.x;
		int maxX = rectangle.end.x;
		int minY = rectangle.begin.y;
		int maxY = rectangle.end.y;

		int temp = 0;
		if (minX > maxX) {//swap x
			temp = minX;
			minX = maxX;
			maxX = temp;
		}
		if (minY > maxY) {//swap y
			temp = minY;
			minY = maxY;
			maxY = temp;
		}

		return new Line(new Point(minX, minY), new Point(maxX, maxY));
	}

	public static bool isPointInLine(Line line, Point p) {
		if (line.begin.x == line.end.x && line.begin.x == p.x) {
			return line.begin.y <= p.y && p.y <= line.end.y || line.end.y <= p.y && p.y <= line.begin.y;
		}

		if (line.begin.y == line.end.y && line.begin.y == p.y) {
			return line.begin.x <= p.x && p.x <= line.end.x || line.end.x <= p.x && p.x <= line.begin.x;
		}

		return false;
	}

	public delegate void CallbackPoint(Point p);
}
