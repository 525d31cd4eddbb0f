/*
 * Obsolete provider that adds nothing and only forwards calls to redirect.
 */
using UnityEngine;



[System.Obsolete("TapJoy is not longer support as statistics provider")]
public class Statistics2_TapJoyBasic : Statistics2_Provider
{
}
