/*
 * Groups small map-editing components: an object id marker, day-based visibility values, task
 * group state with icons for each state, and visibility styles for each state. WalkDebugger walks
 * the scene's Hero3D to the point clicked with the mouse. On the first click it loads the world to
 * get the walk graph. It then takes the depth of the nearest graph vertex, converts the point to
 * isometric coordinates and sets TaskManager's day override to dayId before walking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Sources.World.Map.Isometry;
using Sources.World.Map.Viewer;
using System;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Walking;
using MireRa.DeveloperTools.CustomDictionaries;

namespace Sources.World.Map.DeveloperTools.MapCreator
{
	public class IsoId : MonoBehaviour
	{
		public string objectId;
	}

	public class MapDayVisibility : MonoBehaviour {
		public int blackUntilDay;
		public int hideOnDay;
	}

	/// <summary>
	/// Show node on proper tasks group
	/// </summary>
	public class MapTaskGroup : MonoBehaviour 
	{
		public string groupId = string.Empty;
		public string currentState = string.Empty;

		public PrefabDictionarySprite stateIcons = new PrefabDictionarySprite();
	}

	[System.Serializable]
	public class MapVisibilityDictionary : PrefabDictionary<string, MapVisibilityFolderStyle>
	{
	}

	/// <summary>
	/// Show node on proper area
	/// </summary>
	public class MapVisibilityFolder : MonoBehaviour
	{
		public MapVisibilityDictionary visibleInStates;
	}

	/// <summary>
	/// Bot to debug walker
	/// </summary>
	public class WalkDebugger : MonoBehaviour
	{

		public WorldRoot root;

		//temp
		public int dayId = 0;

		private Graph graph;
		private Hero3D _hero;
		private static CallbackSuccess bot;
		private Hero3D getHero()
		{
			// The first call finds the hero, loads the world and gives its graph and IsoInput to
			// the walk controller; graph is set only here, so getIsoCoordinated depends on this
			// running first.
			if(_hero == null)
			{
				_hero = FindObjectOfType<Hero3D>();

				WorldHolder.Instance.loadWorld();
				graph = WorldHolder.Instance.world.graph;
				_hero.walkContorller.setGraph(graph);
				_hero.walkContorller.input = FindObjectOfType<IsoInput>();
			}
			return _hero;
		}

		private Vector3 getIsoCoordinated(Vector3 point)
		{
			point.z = 0;

			//Find nearest point
			GraphVertex nearest = null;
			float minDistance = 0;
			// Linear scan that compares screen distance in x and y only; the nearest == null test
			// accepts the first vertex even though minDistance starts at 0. For example, vertices
			// (0,0,5) and (3,4,9) with a click at (1,1) give distances of about 1.41 and 3.61, so
			// z becomes 5.
			foreach(KeyValuePair<int, GraphVertex> pair in graph.getAllVertex())
			{
				GraphVertex vertex = pair.Value;
				Vector3 p = vertex.screenPosition;
				p.z = 0;

				float distance = Vector3.Distance(p, point);
				if(distance < minDistance || nearest == null)
				{
					nearest = vertex;
					minDistance = distance;
					Debug.Log("Pos: " + p + "/" + point + "/" + distance);
				}
			}

			// With no vertices, z stays 0.
			if(nearest != null)
			{
				point.z = nearest.screenPosition.z;
			}

			return point;
		}

        //-- debug to walk --

		

		void Update () {

			if (Input.GetMouseButtonUp(0))
			{
				Vector3 clickPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                clickPoint.z = 0;

				Hero3D hero = getHero();
				
				//Find nearest vertex


				Vector3 isoCoords = Isometric.ScreenToIso(getIsoCoordinated(clickPoint));
				Debug.Log("Click point=" + clickPoint + "/" + isoCoords);
				
				Tasks.TaskManager.Instance.overrideDayId = dayId;
				
				// The walk callback is empty, so the walk result is not used.
				hero.walkContorller.walkStrictToPoint(isoCoords, 0f, WalkTargetAction.Auto, callback: (bool success) =>
				{
				
				});
			}
		}
	}
}
