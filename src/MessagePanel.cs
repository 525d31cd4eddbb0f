/*
 * An empty component marked obsolete, so code that uses it gets a compiler warning.
 */
using UnityEngine;

[System.Obsolete]
public class MessagePanel : MonoBehaviour
{

}
