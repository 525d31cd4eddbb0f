using UnityEngine;

// A layer of the screen that holds its own depth: a scene or a pop-up.
public abstract class ISceneLayer : MonoBehaviour
{
    public int myDepth { get; set; }
}
