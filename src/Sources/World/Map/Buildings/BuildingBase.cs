/*
 * Base component for buildings on the isometric map. The static attachBuilding adds the component
 * to the parent object's GameObject, or reuses one already there, and registers it in the world
 * renderer's renderedBuildings. It then runs finishCreating, which links the click cache back to
 * this component, moves the object to the building layer, copies type and id from the parent's
 * SerBuilding and finally calls the onInit hook that subclasses override. In the base class
 * onClick only asks for deselection and setBuildingSelection does nothing.
 */
using System;
using Sources.World.Map.Entities;
using Sources.World.Map.Viewer;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Buildings
{
    public class BuildingBase : MonoBehaviour
    {

        /// <summary>
        /// реакция на клик
        /// </summary>
        public enum AfterClickAction
        {
            DeselectActiveBuilding, // надо перерисовать всю карту и убрать выделение с здания
            DoNothing // все нормально ничего не перерисовывать
        }

        public const int BUILDING_LAYER = 10;

        /// <summary>
        /// тип здания / строительного участка
        /// </summary>
        [NonSerialized]
        public MapBuildingType type;

        /// <summary>
        /// id участка в базе данных
        /// </summary>
        [NonSerialized]
        public int id;

        [NonSerialized]
        public SerObject parent;

        [NonSerialized]
        public IsoTransform parentTransform;

        /// <summary>
        /// кеш параметры рендера
        /// </summary>
        private WorldRenderer worldRendererCache;

        /// <summary>
        /// Resolved through parent.parent.world on first access and cached, so parent must already
        /// be set by finishCreating before this is read.
        /// </summary>
        public WorldRenderer worldRenderer
        {
            get
            {
                if (worldRendererCache == null)
                {
                    worldRendererCache = parent.parent.world.worldRenderer;
                }
                return worldRendererCache;
            }
        }

        /// <summary>
        /// что делать после инициализации
        /// </summary>
        private void finishCreating(SerObject parentIso)
        {
            this.parent = parentIso;
            this.parentTransform = parentIso.objectTransform;
            // The click cache may be absent; when present it is pointed back at this component so
            // it can reach the building.
            if (parentTransform.clickActionCache != null)
            {
                parentTransform.clickActionCache.building = this;
            }
            SerBuilding building = parentIso.building;

            parentIso.objectTransform.gameObject.layer = BUILDING_LAYER; // для выделения города

            // type and id are copied before onInit, so subclass setup such as a name built from id
            // already sees them.
            type = building.type;
            id = building.id;  

            onInit(parentIso);                                          // инициализация внутренних полей, отображение
        }

        /// <summary>
        /// инициализируем здание
        /// </summary>
        protected virtual void onInit(SerObject newParent)
        {
            
        }
        
        /// <summary>
        /// клик по этому зданию
        /// </summary>
        public virtual AfterClickAction onClick()
        {
            return AfterClickAction.DeselectActiveBuilding;
        }

        public virtual void setBuildingSelection(bool isSelected)
        {
            
        }

        /// <summary>
        /// создаем здание
        /// </summary>
        public static T attachBuilding<T>(SerObject parent) where T : BuildingBase
        {
            // Registration happens before finishCreating, so the building is already in
            // renderedBuildings when onInit runs.
            T res = NGUITools.AddMissingComponent<T>(parent.objectTransform.gameObject);
            SerWorld world = parent.parent.world;
            world.worldRenderer.renderedBuildings.Add(res);      
            res.finishCreating(parent);
            return res;
        }

        //------------------------------------------------------------------------------------
        //-------------------------------------RENDERING--------------------------------------
        //------------------------------------------------------------------------------------
        protected SpriteRenderer createChildSprite(string newName)
        {
            // The child sits at this building's local origin and carries only a SpriteRenderer for
            // the caller to configure.
            GameObject result = new GameObject();
            result.name = newName;
            result.transform.parent = transform;
            result.transform.localPosition = Vector3.zero;
            return result.AddComponent<SpriteRenderer>();
        }
    }
}
