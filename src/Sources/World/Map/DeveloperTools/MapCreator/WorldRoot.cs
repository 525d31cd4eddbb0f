/*
 * Holds scene references for map tooling: dictionary objects, track and camera roots, and a save
 * file name.
 */
using UnityEngine;

namespace Sources.World.Map.DeveloperTools.MapCreator
{
    public class WorldRoot : MonoBehaviour
    {
		public GameObject spritesDictionary;
		public GameObject animationsDictionary;
		public Transform tracksRoot;
		public Transform cameraRoot;

		//Load/Save
		public string saveToFile = string.Empty;
	}
}
