/*
 * A scene for editing tasks. One frame after it is enabled, it turns off launcher cameras, gives
 * the world renderer an empty player state, loads the world and draws it with no completed tasks.
 */
using System.Collections.Generic;
using Sources.World.Map.Viewer;
using UnityEngine;

namespace Sources.World.Tasks.DeveloperTools
{
    public class TasksEditorScene : GameScene
    {
        public WorldRenderer world;

        public bool isTestEditor;

        void OnEnable()
        {
            EachSecond.onNextFrame(initEditor);
        }

        void initEditor() {
            Launcher.disableCameras = true;
            world.worldState = new PlayersWorldStateInfo();
            WorldHolder.Instance.loadWorld(() => {
                world.drawAllWorld(new List<CompletedTask>());
            }, isTestEditor);
        }

        /// <summary>
        /// Returning false means this scene is not started from the launch flow.
        /// </summary>
        public override bool shouldStartFromLaunch() {
            return false;
        }
    }
}
