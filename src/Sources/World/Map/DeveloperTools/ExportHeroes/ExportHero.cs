using UnityEngine;
using UnityEngine.Tilemaps;
using MireRa.Cameras;
using Sources.World.Map.Isometry;
using Sources.World.Map.Viewer;
using Tweening = Sources.World.Map.Utilities.Tweening;
using Sprites = Sources.World.Map.Utilities.Sprites;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Walking;
using Sources.World.Map.Optimization;
using Git;
using MireRa.DeveloperTools.CustomDictionaries;

namespace Sources.World.Map.DeveloperTools.ExportHeroes
{
    public class ExportHero : MonoBehaviour
    {
      
    }
}
