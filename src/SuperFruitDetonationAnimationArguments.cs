/*
 * Data for a super-fruit detonation animation: its center, its timing and a ray scale for each
 * point.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuperFruitDetonationAnimationArguments
{
    public Point superFruitPoint;
    public int duration;
    public int startTime;
    public Dictionary<Point, float> pointRayScales;
}
