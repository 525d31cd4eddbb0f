/*
 * Inspector root for task data: a file name to save to and a sprites dictionary object.
 */
using UnityEngine;

namespace Sources.World.Tasks.DeveloperTools
{
    [DisallowMultipleComponent]
    public class TasksRoot : MonoBehaviour 
    {
        public string saveToFile;
        public GameObject spritesDictionary;
    }
}
