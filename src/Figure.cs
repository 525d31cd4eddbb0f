/*
 * Groups horizontal or vertical Lines into one shape with a main color, and each time a line is
 * added records where it crosses every line already present. Those stored crossings drive the
 * rest: getPointsInFigure lists them before the remaining cells, and getFigureCenter picks the
 * first one, or the middle of the first line when there is none.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Figure {
	public int mainColor;
	public List<Line> lines = new List<Line>();
	public List<Point> intersections = new List<Point>();

	public Figure(Line line, int mainColor) {
		lines.Add(line);
		this.mainColor = mainColor;
	}

	/**
	 * Adds a line to the figure and records its intersections with the existing lines
	 **/
	public void addLine(Line line) {
		Assert.assert(Line.isLine(line));
		List<Line> figureLines = lines;
		// This loop runs before the Add below, so the new line is never tested against itself; a
		// cell crossed by several line pairs is recorded once per pair.
		for (int i = 0; i < figureLines.Count; i++) {
			PointPtr p = Line.getIntersection(figureLines[i], line);
			if (p != null) {
				intersections.Add(p);
			}
		}
		lines.Add(line);
	}

	public void forEach(Line.CallbackPoint fn) {
		foreach (Line line in lines) {
			line.forEach(fn);
		}
	}

	public void addFigure(Figure figure) {
		foreach (Line line in figure.lines) {
			addLine(line);
		}
	}

	public int getMinY() {
		if (lines.Count == 0) {
			// An empty figure returns 100 instead of indexing lines[0].
			return 100;
		}
		int result = lines[0].getMinY();
		for (int i = 1; i < lines.Count; i++) {
			int value = lines[i].getMinY();
			if (value < result) {
				result = value;
			}
		}
		return result;
	}

	public void clear() {
		lines.Clear();
		intersections.Clear();
	}

	public static bool isPointInFigure(Figure figure, Point point) {
		foreach (Line line in figure.lines) {
			if (Line.isPointInLine(line, point)) {
				return true;
			}
		}
		return false;
	}

	public static Point getFigureCenter(Figure figure) {
		if (figure.intersections.Count > 0) {
			return figure.intersections[0];
		}
		// This needs at least one line; after clear() this index throws.
		return Line.getLineCenter(figure.lines[0]);
	}

	public static Figure createFromPoint(Point p, int mainColor = 0) {
		// A single cell is stored as a zero-length line from p to p.
		return new Figure(new Line(p, p), mainColor);
	}
	public static bool hasIntersection(Figure a, Figure b) {
		List<Line> linesA = a.lines;
		List<Line> linesB = b.lines;
		if (linesA.Count == 0 || linesB.Count == 0) {
			return false;
		}
		for (int i = 0; i < linesA.Count; i++) {
			for (int j = 0; j < linesB.Count; j++) {
				PointPtr intersection = Line.getIntersection(linesA[i], linesB[j]);
				if (intersection != null) {
					return true;
				}
			}
		}
		return false;
	}

	/**
	 * returns the intersections of the figure first, then its other points
	 */
	public static List<Point> getPointsInFigure(Figure f) {
		List<Point> result = new List<Point>();
		result.AddRange(f.intersections);
		f.forEach(p => {
			// Contains uses Point.Equals, so cells already listed as crossings are skipped by
			// coordinate.
			if (!f.intersections.Contains(p)) {
				result.Add(p);
			}
		});
		return result;
	}
}
