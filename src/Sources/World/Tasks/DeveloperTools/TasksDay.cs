/*
 * Inspector data for one day of tasks: its id, icon, debug and backend flags, and its task
 * spawning points.
 */
using System.Collections.Generic;
using Sources.World.Tasks.Entities;
using UnityEngine;

namespace Sources.World.Tasks.DeveloperTools
{
    [DisallowMultipleComponent]
    public class TasksDay : MonoBehaviour
    {
        public int dayId;
        public Sprite dayIcon;
        public bool isDebug;
        public bool isBackendDone;
        public List<SerTaskSpawningPoint> spawningPoints = new List<SerTaskSpawningPoint>();
    }
}
