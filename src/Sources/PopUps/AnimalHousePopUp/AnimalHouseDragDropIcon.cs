/*
 * Implements the feed icon the player drags onto animals. During a drag, each frame it looks for
 * an AnimalItem on the NGUI object under the touch and hands it to AnimalHouseAnimations to
 * highlight. On release it asks that component to start production on the highlighted item, then
 * clears the highlight. While isLocked is set the icon cannot be dragged; pressing it raises the
 * show-info signal and releasing raises the hide-info signal.
 */
using UnityEngine;

using Sources.World.Map.Buildings.UI.DraggableScrollView;


namespace Sources.PopUps.AnimalHousePopUp
{
    public class AnimalHouseDragDropIcon : BaseDraggableIcon
    {
        public UIPanel parent;
        public AnimalHouseAnimations animalHouseAnimations;
        public bool isLocked;

        public SignalVoid signalShowInfoWidget = new SignalVoid();
        public SignalVoid signalHideInfoWidget = new SignalVoid();

        protected override void Start()
        {
            base.Start();
            iconPlace.depth = 50;
            // Screen height is measured from the parent panel's object.
            screenHeight = DraggableIconsScrollView.getScreenSize(parent.gameObject).y;
        }

        private void setUnderTouchItem(AnimalItem item)
        {
            animalHouseAnimations.setUnderTouchItem(item);
        }

        protected override bool canDragItem()
        {
            return !isLocked;
        }

        protected override bool canStartDragItem(Vector2 localDelta)
        {
            return true;
        }

        protected override void onDragEveryFrame()
        {
            AnimalItem target = getAnimalUnderTouch();
            setUnderTouchItem(target);
        }

        /// <summary>
        /// Returns null when nothing was hit or the hit object has no AnimalItem, which clears the
        /// highlight.
        /// </summary>
        private AnimalItem getAnimalUnderTouch()
        {
            var obj = UICamera.lastHitObject;
            if (obj != null)
            {
                var animalWidget = obj.GetComponent<AnimalItem>();
                return animalWidget;
            }

            return null;
        }

        protected override void onDragDetected()
        {
        }

        protected override void onDragBegan()
        {
        }

        /// <summary>
        /// Order matters: onDropProduct reads the item under touch, so it must run before that item
        /// is cleared.
        /// </summary>
        protected override void onTouchFinished()
        {
            animalHouseAnimations.onDropProduct();
            setUnderTouchItem(null);
        }

        /// <summary>
        /// Any open speed-up widget is hidden as soon as a touch on the icon begins.
        /// </summary>
        protected override void onTouchBegan()
        {
            animalHouseAnimations.hideItemStatus();
        }

        /// <summary>
        /// A release always raises the hide signal, even for an unlocked icon; only a press on a
        /// locked icon shows the info.
        /// </summary>
        protected override void OnPress(bool isPressed)
        {
            base.OnPress(isPressed);
            if (isPressed)
            {
                if (isLocked)
                {
                    showInfoWidget();
                }
            }
            else
            {
                hideInfoWidgets();
            }
        }

        protected void hideInfoWidgets()
        {
            signalHideInfoWidget.Invoke();
        }

        protected void showInfoWidget()
        {
            signalShowInfoWidget.Invoke();
        }
    }
}
