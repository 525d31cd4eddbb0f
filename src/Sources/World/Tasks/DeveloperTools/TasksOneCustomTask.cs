/*
 * Inspector data for one custom task: a string id and its list of actions, one per GameObject.
 */
using System.Collections.Generic;
using Sources.World.Tasks.Entities;
using UnityEngine;

namespace Sources.World.Tasks.DeveloperTools
{
    [DisallowMultipleComponent]
    public class TasksOneCustomTask : MonoBehaviour
    {
        public string taskId;
        public List<SerTaskAction> actions = new List<SerTaskAction>();
    }
}
