using DragonBones;
using Sources.DragonBones.Core.Factories;
using UnityEngine;
using UnityEngine.Events;
using Sources.World.Map.Characters;

namespace Sources.World.Map.MainCharacters
{
    public enum WalkMode
    {
        WhenNotBusy, WalkAllTheTime
    }
}
