using UnityEngine;

// The quadratic Bezier curve from a start point through the control point `max` to an end point.
public class QuadraticBezierCurve
{
    private readonly Vector2 _max;

    public QuadraticBezierCurve(Vector2 max)
    {
        _max = max;
    }

    public Vector2 getNextPoint(Vector2 start, Vector2 end, float t)
    {
        float u = 1f - t;
        return u * u * start + 2f * u * t * _max + t * t * end;
    }
}
