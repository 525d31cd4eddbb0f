/*
 * Hero whose override of initSupportedActions is empty, so it registers no actions of its own.
 */
using UnityEngine;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Walking;
using Sources.World.Map.Viewer;

namespace Sources.World.Map.MainCharacters
{
    public class DiscovererHero3D : Hero3D
    {
        protected override void initSupportedActions()
        {
		}
    }
}
