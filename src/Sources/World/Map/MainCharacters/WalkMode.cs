/*
 * Chooses whether a character walks only when not busy or all the time.
 */
using DragonBones;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.World.Map.MainCharacters
{
    public enum WalkMode
    {
        WhenNotBusy, WalkAllTheTime
    }
}
