/*
 * A serializable pair of text and shadow colors, editable in the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class ScoreColor
{
	public Color text;
	public Color shadow;
}
