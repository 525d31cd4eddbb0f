/*
 * Builds Unity AnimationCurves for easing on first request and caches them in static arrays, so
 * every caller gets the same shared curve instance. Curves picked by EasingFunction have two keys,
 * from (0,0) to (1,1), with end tangents taken from the tangents table. Curves picked by
 * EasingFunctionGenerated are sampled from formula functions and then smoothed. Enum values are
 * used directly as indexes, so the tables must stay in enum order.
 */
using UnityEngine;
using System;
 
public static class Easing {
 
    const float TOLERANCE = 0.0001f;
 
    /// <summary>
    /// Each entry gives the start and end tangent of one curve; the last entry, (0,0), makes both
    /// ends flat.
    /// </summary>
    static readonly Vector2[] tangents = new Vector2[] {
        new Vector2(2.685534f, 0.009043597f),
        new Vector2(4.56f, 0.08f),
        new Vector2(0.009043597f, 2.685534f),
        new Vector2(0.08f, 4.56f),
        new Vector2(0f, 0f)
    };
    static AnimationCurve[] curves = null;
    static AnimationCurve _linear = null;
    static readonly Generator[] generators = new Generator[] {
        _ElasticEaseOut,
        _ElasticEaseIn,
        _EaseIn2,
        _EaseOut2
    };
    static AnimationCurve[] generated_curves = null;
    
    /// <summary>
    /// Indexes past the tangents table fall back to the shared Linear curve instead of failing.
    /// </summary>
    public static  AnimationCurve get(EasingFunction fn) {
        if (curves == null)
            curves = new AnimationCurve[tangents.Length];
        int index = (int)fn;
        if (index < curves.Length && curves[index]==null) {
            Vector2 tangenet = tangents[index];
            curves[index] = createSimpleCurve(tangenet.x, tangenet.y);
        }
        if(index >= curves.Length)
            return Linear;
        return curves[index];
    }
    public static AnimationCurve createSimpleCurve(float start_tangent, float end_tangent) {
        return new AnimationCurve(
            new Keyframe(0, 0, start_tangent, start_tangent), 
            new Keyframe(1, 1, end_tangent, end_tangent));
    }
    
    public static AnimationCurve EaseOutBack {
        get { return get(EasingFunction.EaseOutBack); }
    }
    public static AnimationCurve EaseOut {
        get { return get(EasingFunction.EaseOut); }
    }
    public static AnimationCurve EaseInBack {
        get { return get(EasingFunction.EaseInBack); }
    }
    public static AnimationCurve EaseIn {
        get { return get(EasingFunction.EaseIn); }
    }
    public static AnimationCurve EaseInOut {
        get { return get(EasingFunction.EaseInOut); }
    }
    public static AnimationCurve EaseElasticOut {
        get { return getGenerated(EasingFunctionGenerated.EaseElasticOut); }
    }
    public static AnimationCurve EaseElasticIn {
        get { return getGenerated(EasingFunctionGenerated.EaseElasticIn); }
    }
    public static AnimationCurve EaseIn2 {
        get { return getGenerated(EasingFunctionGenerated.EaseIn2); }
    }
    public static AnimationCurve EaseOut2 {
        get { return getGenerated(EasingFunctionGenerated.EaseOut2); }
    }
    public static AnimationCurve Linear {
        get { 
            if(_linear == null)
            {
                _linear = AnimationCurve.Linear(0,0,1,1);
            }
            return _linear;
             
        }
    }
 
    public static AnimationCurve getGenerated(EasingFunctionGenerated fn) {
        if (generated_curves == null)
            generated_curves = new AnimationCurve[generators.Length];
        int index = (int)fn;
        if (generated_curves[index] == null && index < generated_curves.Length)
            generated_curves[index] = GenerateCurve(generators[index], 30);
        return generated_curves[index];
    }
 
    /// <summary>
    /// Samples evenly, including both ends: with resolution 30, percentage runs 0, 1/29, 2/29 and
    /// so on up to exactly 1. Tangents are smoothed only after all keys exist, since SmoothTangents
    /// uses neighbouring keys.
    /// </summary>
    private static AnimationCurve GenerateCurve(Generator easingFunction, int resolution) {
        AnimationCurve curve = new AnimationCurve();
 
        for (int i = 0; i < resolution; i++) {
            float percentage = i / (resolution - 1f);
            float value = easingFunction(percentage, 0, 1, 1);
            Keyframe key = new Keyframe(percentage, value);
            curve.AddKey(key);
        }
 
        for (int i = 0; i < resolution; i++) {
            curve.SmoothTangents(i, 0f);
        }
        return curve;
    }
 
    public static float _EaseIn_Power(float time, float rate) {
        return Mathf.Pow(time, rate);
    }
 
    /// <summary>
    /// Ignores b, c and d and returns t squared, so 0.5 gives 0.25. _EaseOut2 returns the square
    /// root instead, so 0.25 gives 0.5.
    /// </summary>
    public static float _EaseIn2(float t, float b, float c, float d) {
        return _EaseIn_Power(t, 2);
    }
 
    public static float _EaseOut_Power(float time, float rate) {
        return Mathf.Pow(time, 1f/rate);
    }
 
    public static float _EaseOut2(float t, float b, float c, float d) {
        return _EaseOut_Power(t, 2);
    }
    /// <summary>
    /// Time is first divided by d, and a value within TOLERANCE of the end returns b + c exactly.
    /// With b=0, c=1, d=1 at t=0, the sine term is sin(-π/2) = -1, so the result is 0; after that
    /// the curve overshoots and decays toward 1.
    /// </summary>
    public static float _ElasticEaseOut(float t, float b, float c, float d) {
        if (Math.Abs((t /= d) - (1f)) < TOLERANCE) {
            return b + c;
        }
        float p = d * .3f;
        float s = p / 4f;
        return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p) + c + b;
    }
 
    /// <summary>
    /// The t -= 1 shifts the exponent so the swing grows toward the end. At t=0 with b=0, c=1, d=1
    /// it returns about -0.0005 rather than exactly 0, and the end snaps to b + c.
    /// </summary>
    public static float _ElasticEaseIn(float t, float b, float c, float d) {
        if (Math.Abs((t /= d) - (1)) < TOLERANCE) {
            return b + c;
        }
        float p = d * 0.3f;
        float s = p / 4f;
        return -(c * Mathf.Pow(2f, 10f * (t -= 1)) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p)) + b;
    }
 
    /// <summary>
    /// GenerateCurve always calls it with 0, 1 and 1 after the time, so sampled curves run from 0
    /// to 1.
    /// </summary>
    delegate float Generator(float time, float min, float max, float duration);
}
