/*
 * Reports failed conditions through Unity's error log instead of throwing, so execution continues
 * past a failed check.
 */
using UnityEngine;

public static class Assert
{
    private static void reportAssert(string message)
    {
        Debug.LogError("Assertion Failed: " + message);
    }

    public static void assert(bool condition)
    {
        if (!condition) { reportAssert("Assertion Failed"); }
    }

    public static void assert(bool condition, string message)
    {
        if (!condition) { reportAssert(message); }
    }
}
