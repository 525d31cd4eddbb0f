/*
 * Base class with empty touch-tracking hooks for subclasses to override.
 */
using UnityEngine;

public class UserInput : MonoBehaviour
{
    public virtual void startTrackingTouch(){}

    public virtual void stopTrackingTouch()
    {
    }
}
