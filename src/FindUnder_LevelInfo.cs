/*
 * Per-level FindUnder data: how many fruits to have on the board at start, and a flag set when the
 * level defines them.
 */
using UnityEngine;

public class FindUnder_LevelInfo
{
	public int on_start;
	public bool hasFeature = true;
}
