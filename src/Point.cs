/*
 * An immutable integer grid coordinate used as a dictionary key: equality compares x and y, and
 * the hash packs them as x * 1000000 + y. It converts to and from Vector2, rounding to the nearest
 * integer when reading.
 */
using UnityEngine;
using System;

public struct Point : IEquatable<Point> {

	public readonly int x;
	public readonly int y;

	public Point(int x = 0, int y = 0){
		this.x = x;
		this.y = y;
	}

	public Point(Vector2 vec) : this(0, 0) {
		x = Mathf.RoundToInt(vec.x);
		y = Mathf.RoundToInt(vec.y);
	}

	public override int GetHashCode() {
		return x * 1000000 + y;
	}

	public override bool Equals (object other)
	{
		return Equals((Point) other);
	}
	public bool Equals(Point obj) {
		return x == obj.x && y == obj.y;
	}

	public static implicit operator Vector2(Point p) {
		return new Vector2(p.x, p.y);
	}

	public static Point Horizontal(Point p) {
		return p;
	}

	public static Point Vertical(Point p) {
		return new Point(p.y, p.x);
	}

	public override String ToString() {
		return "(" + x + " " + y + ")";
	}

	public float getYAxisAngleToPoint(Point p) {
		float dx = p.x - x;
		float dy = p.y - y;
		// The angle is measured clockwise from the +y axis, in degrees from 0 up to 360: from
		// (0,0), the point (1,0) gives 90 and (0,1) gives 0.
		return (float)(((Math.PI / 2 - Math.Atan2(dy, dx)) * 180 / Math.PI + 360) % 360);
	}

	public delegate Point Modifier(Point p);
}
