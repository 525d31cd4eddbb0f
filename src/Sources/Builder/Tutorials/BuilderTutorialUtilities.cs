/*
 * Static helpers for builder tutorials. They find rendered buildings and fields by type, id,
 * growing phase or unlock state, map a building's position into a UI transform's local space, and
 * lock then restore the level-choice scene around a tutorial. prepareSceneForTutorialStart and
 * releaseSceneAfterTutorialEnd form a pair: the second undoes each setting of the first and also
 * clears the active building and tutorialAllowClick.
 */
using UnityEngine;
using Sources.World.Map.Viewer;
using Sources.World.Map.Buildings;
using Sources.World.Map.Isometry;
using System.Collections.Generic;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Rendering;
using Sources.World.Map.Buildings.UI;
using Sources.World.Tasks.Entities;

namespace Sources.Builder.Tutorials {
    public static class BuilderTutorialUtilities {

        /// <summary>
        /// Keeps the entries of renderedBuildings that are of type T, in their order; if none
        /// match, the result is an empty list.
        /// </summary>
        public static List<T> getBuildingsByType<T>(WorldRenderer worldRenderer) where T : BuildingBase {
            List<T> result = new List<T>();
            foreach (BuildingBase building in worldRenderer.renderedBuildings) {
                T g = building as T;
                if (g != null) {
                    result.Add(g);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first match in renderedBuildings order, or null when there is none.
        /// </summary>
        public static T getBuildingByType<T>(WorldRenderer worldRenderer) where T : BuildingBase {
            List<T> result = getBuildingsByType<T>(worldRenderer);
            if (result.Count > 0) {
                return result[0];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Goes from map world space to the screen through the isometric camera, then back to world
        /// space through the camera that renders the target's layer, then into the target's local
        /// space. The screen point is held as a Vector2, so its depth is zero when passed to
        /// ScreenToWorldPoint.
        /// </summary>
        public static Vector2 convertMapToScreenCoordinates(Transform buildingTransform, IsoInput input, Transform transformLocalCoordinatesTo) {
            Vector2 position = input._camera.WorldToScreenPoint(buildingTransform.position); 
            Camera cam = NGUITools.FindCameraForLayer(transformLocalCoordinatesTo.gameObject.layer);
            Vector3 globalPosition = cam.ScreenToWorldPoint(position);
            Vector2 localPosition = transformLocalCoordinatesTo.transform.InverseTransformPoint(globalPosition);
            return localPosition;
        }

        /// <summary>
        /// Hides the lower UI until release, hides the heroes, blocks level-ups, forces the given
        /// zoom, and stops drag and zoom input until releaseSceneAfterTutorialEnd is called.
        /// </summary>
        public static void prepareSceneForTutorialStart(ChooseLevelScene scene, float zoomLevel) {
            scene.lowerUIPanelAlwaysHidden = true;
            scene.hideSceneLowerUI(true);
            scene.worldRenderer.heroesController.hideAllHeroes();
            scene.worldRenderer.noLevelUp = true;

            IsoInput input = scene.worldRenderer.input;
            input = scene.worldRenderer.input;
            input.setTemporaryZoomLevel(zoomLevel);
            input.ignoreDrag = true;
            input.ignoreZoom = true;
        }

        public static void releaseSceneAfterTutorialEnd(ChooseLevelScene scene) {
            scene.worldRenderer.setActiveBuilding(null, BuildingUIType.None);
            scene.worldRenderer.noLevelUp = false;
            scene.lowerUIPanelAlwaysHidden = false;
            scene.hideSceneLowerUI(false);
            scene.worldRenderer.heroesController.showAllHeroes();
            IsoInput input = scene.worldRenderer.input;
            input.removeTemporaryZoomLevel();
            input.ignoreDrag = false;
            input.ignoreZoom = false;
            input.tutorialAllowClick = null;
        }

        /// <summary>
        /// Returns the first field with that id, or null.
        /// </summary>
        public static FieldBuilding getFieldById(List<FieldBuilding> list, int id) {
            foreach (FieldBuilding building in list) {
                if (building.id == id) {
                    return building;
                }
            }
            return null;
        }

        /// <summary>
        /// Together with getFieldsNotInState, this splits a list into two disjoint parts by growing
        /// phase, each keeping the list order.
        /// </summary>
        public static List<FieldBuilding> getFieldsInState(List<FieldBuilding> list, FieldGrowingPhase state) {
            List<FieldBuilding> result = new List<FieldBuilding>();
            foreach (FieldBuilding building in list) {
                if (building.state.growingPhase == state) {
                    result.Add(building);
                }
            }
            return result;
        }

        public static List<FieldBuilding> getFieldsNotInState(List<FieldBuilding> list, FieldGrowingPhase state) {
            List<FieldBuilding> result = new List<FieldBuilding>();
            foreach (FieldBuilding building in list) {
                if (building.state.growingPhase != state) {
                    result.Add(building);
                }
            }
            return result;
        }

        /// <summary>
        /// Fields with no state are left out, as are locked ones.
        /// </summary>
        public static List<FieldBuilding> getVisibleFields(WorldRenderer worldRenderer) {
            List<FieldBuilding> result = getBuildingsByType<FieldBuilding>(worldRenderer);
            List<FieldBuilding> visibleResult = new List<FieldBuilding>();
            foreach (FieldBuilding building in result) {
                if (building.state != null) {
                    if (building.state.isUnlocked) {
                        visibleResult.Add(building);
                    }
                }
            }

            return visibleResult;
        }
    }
}
