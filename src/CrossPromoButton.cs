/*
 * Only holds a GGButton reference; it has no behaviour of its own.
 */
using UnityEngine;

public class CrossPromoButton : MonoBehaviour {
    public GGButton button;
}
