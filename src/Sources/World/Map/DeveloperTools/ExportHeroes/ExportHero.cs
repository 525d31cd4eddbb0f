/*
 * Declares a component type with no fields or methods, so adding it to a GameObject attaches no
 * data or behavior.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Sources.World.Map.Isometry;
using Sources.World.Map.Viewer;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Walking;
using MireRa.DeveloperTools.CustomDictionaries;

namespace Sources.World.Map.DeveloperTools.ExportHeroes
{
    public class ExportHero : MonoBehaviour
    {
      
    }
}
