/*
 * Runs the tutorials tied to tasks and chains some of them. The plant crops, speed-up and gather
 * tutorials each start the next one on success and end the run on failure. The barn tutorial ends
 * the run either way and logs a first-session step on success, as the orders tutorial does.
 * onTutorialFinished cancels tutorial field speed-ups and, when the active scene is a
 * ChooseLevelScene, shows its in-game routes.
 */
using Sources.Builder.Fields;
using Sources.common.tutorial.chooselevel;
using Sources.Builder.Tutorials;
using Sources.Platform.Analytics;
using Sources.World.Map.Viewer;
using Sources.World.Map.Buildings;
using Sources.World.Tasks.Entities;

namespace Sources.Builder.Tutorials {
    public static class BuilderTutorials {

        /// <summary>
        /// Called at the end of every chain whatever its outcome, except after success of the
        /// factory and animal house tutorials.
        /// </summary>
        static void onTutorialFinished() {
            FieldsManager.Instance.tutorialCancelAllFieldsSpeedUp();

            ChooseLevelScene scene = GameScene.activeScene as ChooseLevelScene;
            if (scene != null) {
                scene.showInGameRoutes(() => { });
            }
        }

        static void startBarnTutorial() {
            BuilderTutorial_BarnSell.startTutorial((bool success) => {
                if (success) {
                    FirstSession.logFirstSessionStep(FirstSessionEvent.FarmBuilder_FinishGrowTutorial);
                }
                onTutorialFinished();
            });
        }

        static void startGatherTutorial() {
            BuilderTutorial_FieldGather.startTutorial((bool success) => {
                if (success) {
                    startBarnTutorial();
                } else {
                    onTutorialFinished();
                }
            });
        }

        static void startSpeedUpTutorial() {
            BuilderTutorial_FieldSpeedUp.startTutorial((bool success) => {
                if (success) {
                    startGatherTutorial();
                } else {
                    onTutorialFinished();
                }
            });
        }

        static void startPlantCropsTutorial() {
            BuilderTutorial_PlantCrops.startTutorial((bool success) => {
                if (success) {
                    startSpeedUpTutorial();
                } else {
                    onTutorialFinished();
                }
            });
        }

        static void startCreateOrdersTutorial() {
            BuilderTutorial_CreateOrders.startTutorial((bool success) => {
                if (success) {
                    FirstSession.logFirstSessionStep(FirstSessionEvent.FarmBuilder_OrdersTutorial);
                }
                onTutorialFinished();
            });
        }

        /// <summary>
        /// Only failure ends the run here; on success nothing else is called from this class.
        /// </summary>
        static void startFactoryOpenTutorial() {
            BuilderTutorial_FactoryOpen.startTutorial((bool success) => {
                if (!success) {
                    onTutorialFinished();
                }
            });
        }

        static void startFriendsTutorial() {
            Tutorial_Friends.startTutorial((bool success) => {
                onTutorialFinished();
            });
        }

        static void startAnimaHouseOpenTutorial()
        {
            // As with the factory tutorial, only a failure calls onTutorialFinished.
            BuilderTutorial_AnimalHouseOpen.startTutorial((bool success) => {
                if (!success) {
                    onTutorialFinished();
                }
            });
        }

        /**
         * Запускает туториал, связанный с таском.
         * Если туториал был запущен, то возвращает true, иначе - false.
         */
        public static bool startTaskTutorial(SerTask task) {
            // Task 9 starts the plant-crops chain, 19 the orders tutorial, 98 factory opening, 38
            // friends and 114 animal house opening. Any other id starts nothing and returns false.
            switch (task.taskId) {
                case 9:
                    startPlantCropsTutorial();
                    return true;
                case 19:
                    startCreateOrdersTutorial();
                    return true;
                case 98:
                    startFactoryOpenTutorial();
                    return true;
                case 38:
                    startFriendsTutorial();
                    return true;
                case 114:
                    startAnimaHouseOpenTutorial();
                    return true;
            }
            return false;
        }
    }
}
