// A product of the factory's choose-product panel: dragged onto the boxes' zone and dropped there, it goes into a free box.
using System;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;

namespace Sources.PopUps.FactoryPopUp
{
    /// <summary>
    /// Maps the drag hooks of ProductDraggableIcon onto the parent panel's box animations. The
    /// drop-zone flag is recomputed on every drag frame and read when the drag ends.
    /// </summary>
    public class FactoryDraggableIcon : ProductDraggableIcon
    {
        [NonSerialized]
        private bool isOverDropZone;

        private FactoryChooseProductPanel panel
        {
            // Resolved through the parent scroll on each access and never cached.
            get { return parentScroll.parentPanel as FactoryChooseProductPanel; }
        }

        protected override void onDragEveryFrame()
        {
            // Sets the flag that onConfirmedDragFinished reads, and switches the box preview on or
            // off as the icon enters or leaves the zone.
            isOverDropZone = panel.isOverProductDropZone(transform);
            if (isOverDropZone)
            {
                panel.boxAnimations.onAddToBoxOverDropZone(activeItem.product);
            }
            else
            {
                panel.boxAnimations.onAddToBoxOutOfDropZone();
            }
        }

        protected override void onDragDetected()
        {
        }

        protected override void onDragBegan()
        {
            // Reset so that a new drag does not start with the value left by the last frame of a
            // previous drag.
            isOverDropZone = false;
        }

        protected override void onTouchBegan()
        {
            panel.boxAnimations.onAddToBoxStarted();
        }

        protected override void onTouchFinished()
        {
            panel.boxAnimations.onAddToBoxFinished();
        }

        protected override void onConfirmedDragStarted()
        {
            panel.boxAnimations.onAddToBoxDragAndDropStarted();
            // Static hook that receives true when a drag starts and false when it ends.
            if (FieldDraggableIcon.hookDragStart != null)
            {
                FieldDraggableIcon.hookDragStart(true);
            }
        }

        protected override void onConfirmedDragFinished()
        {
            // The hover preview is cleared first. The drop is then applied only if the last drag
            // frame was over the zone.
            panel.boxAnimations.onAddToBoxOutOfDropZone();
            if (isOverDropZone)
            {
                panel.boxAnimations.onAddToBoxDroppedOverZone(activeItem.product);
            }
            panel.boxAnimations.onAddToBoxDragAndDropFinished();
            if (FieldDraggableIcon.hookDragStart != null)
            {
                FieldDraggableIcon.hookDragStart(false);
            }
        }

        protected override void hideInfoWidgets()
        {
            panel.hideInfoWidget();
        }

        protected override void showInfoWidget()
        {
            panel.showInfoWidget(this);
        }
    }
}
