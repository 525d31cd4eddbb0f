/*
 * Plain holder for a cell detonation animation's custom flag and argument.
 */
using UnityEngine;

public class CellDetonationAnimationArguments {
    public bool isCustomAnimation;
    public object argument;
}
