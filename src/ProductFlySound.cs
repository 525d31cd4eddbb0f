/*
 * Plays the assigned clip as a sound effect once, when the component starts.
 */
using UnityEngine;

public class ProductFlySound : MonoBehaviour
{
    public AudioClip soundOnFly;

    void Start()
    {
        SoundManager.playEffect(soundOnFly);
    }
}
