// The factory pop-up: the queue of boxes (with the box for sale), the active product with its time
// and speed-up price, the shelves (with the shelf for sale), and the factory tutorials (create,
// speed up, gather) in their order.
using System;
using System.Collections.Generic;
using Sources.Builder.Entities;
using Sources.Builder.Factory;
using Sources.Builder.Tutorials;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Crystals.UI;
using UnityEngine;

namespace Sources.PopUps.FactoryPopUp
{
    public class FactoryPopUp : PopUp
    {
        /// <summary>
        /// States of activeBoxStateLayout. refreshActiveProduct shows the active-box area only
        /// while a product is active.
        /// </summary>
        [StateLayoutEnum]
        public enum FactoryActiveBoxeStates
        {
            Show,
            Hide
        }

        public class Params
        {
            public FactoryInfo factoryInfo;
        }

        /// <summary>
        /// Fixed number of box slots. The boxes array, the bounds in getBox and hasBox, and the box
        /// query in refreshFactory all use it.
        /// </summary>
        private const int MAX_BOXES = 6;
        /// <summary>
        /// Persisted tutorial progress: 0 before any tutorial, then steps 1, 2 and 3. Each step is
        /// written before its tutorial starts, so each tutorial starts once.
        /// </summary>
        private const string STORAGE_KEY_TUTORIAL_STEP = "factoryTutorialStep";
        private const int TUTORIAL_CREATE_STEP = 1;
        private const int TUTORIAL_SPEED_UP_STEP = 2;
        private const int TUTORIAL_GATHER_STEP = 3;

        /// <summary>
        /// Static hooks. The first fires when a non-null active box is set, the second on a
        /// speed-up click that has an active product.
        /// </summary>
        public static CallbackVoid hookOnActiveBoxSet;
        public static CallbackVoid hookOnSpeedUp;

        public FactoryChooseProductPanel chooseProductPanel;
        public FactoryBoxAnimations boxAnimations;
        public GameObject prefabBox;
        public Transform boxesRoot;
        public List<Vector2> boxesPosition = new List<Vector2>();
        public Vector2 activeBoxPosition;
        public FactoryBuyBoxButton buyBoxButton;
        public StateLayout activeBoxStateLayout;
        public UILabel activeTimeLabel;
        public CrystalsPriceLabel speedUpPrice;
        public GGButton speedUpButton;
        public List<FactoryShelfItem> shelves = new List<FactoryShelfItem>();
        public UIPanel overlayPanel;

        [Header("Sounds")]
        public AudioClip soundOnUpgrade;
        public AudioClip soundOnStartProducting;

        [NonSerialized] public UTweenManager tween;

        private FactoryInfo factoryInfo;
        /// <summary>
        /// Box views created lazily per slot; an entry is null while its slot has no view.
        /// </summary>
        private readonly FactoryBoxItem[] boxes = new FactoryBoxItem[MAX_BOXES];
        private FactoryBoxItem activeBox;
        /// <summary>
        /// Nesting counter. While it is above zero, refreshFactory and onEachSecond return early so
        /// a rebuild does not disturb a running animation.
        /// </summary>
        private int animationModeRequests;

        private static int tutorialStep
        {
            get { return KeyValue.readInt(STORAGE_KEY_TUTORIAL_STEP, 0); }
            set { KeyValue.writeInt(STORAGE_KEY_TUTORIAL_STEP, value); }
        }

        private void init(Params args)
        {
            tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
            factoryInfo = args.factoryInfo;
            title = factoryInfo.title;
            // The overlay sits one depth above the pop-up and the choose-product panel two above.
            overlayPanel.depth = myDepth + 1;
            chooseProductPanel.setDepth(myDepth + 2);
            boxAnimations.init(factoryInfo);
            buyBoxButton.signalBuyBoxClick.AddListener(boxAnimations.startBuyBox);
            speedUpButton.signalOnClick.AddListener(onSpeedUpClick);
            for (int i = 0; i < shelves.Count; i++)
                shelves[i].init(i, this);
            // The first refresh runs after boxAnimations and the shelves are initialised, and
            // before the choose-product panel is.
            refreshFactory();
            chooseProductPanel.init(factoryInfo);
        }

        /// <summary>
        /// Returns null outside 0..5. Otherwise it creates the view on first request at its
        /// configured position, or at zero when boxesPosition is too short. Example: getBox(7)
        /// gives null, and getBox(2) with only two positions is placed at Vector2.zero.
        /// </summary>
        public FactoryBoxItem getBox(int index)
        {
            if (index < 0 || index >= MAX_BOXES)
                return null;
            if (boxes[index] == null)
            {
                boxes[index] = NGUITools.AddChild(boxesRoot.gameObject, prefabBox).GetComponent<FactoryBoxItem>();
                boxes[index].getTweenNode().setPosition(index < boxesPosition.Count ? boxesPosition[index] : Vector2.zero);
            }
            return boxes[index];
        }

        public bool hasBox(int index)
        {
            // Unlike getBox, never creates a view.
            return index >= 0 && index < MAX_BOXES && boxes[index] != null;
        }

        public void moveBox(int index, FactoryBoxItem box)
        {
            // Replaces the slot reference without destroying the previous view. The index must be
            // within 0..5.
            boxes[index] = box;
        }

        public FactoryBoxItem getActiveBox()
        {
            return activeBox;
        }

        public void setActiveBox(FactoryBoxItem box)
        {
            activeBox = box;
            if (box != null && hookOnActiveBoxSet != null)
                hookOnActiveBoxSet();
        }

        public void enableAnimationMode()
        {
            // Must be paired with disableAnimationMode. The postponed refresh runs only when the
            // count drops back to zero.
            ++animationModeRequests;
        }

        public void disableAnimationMode()
        {
            --animationModeRequests;
            if (animationModeRequests == 0)
                refreshFactory();
        }

        private void refreshFactory()
        {
            // Skipped while animating, and before init has set factoryInfo.
            if (animationModeRequests > 0 || factoryInfo == null)
                return;

            // The loop below reads MAX_BOXES entries from this list.
            List<FactoryPieceInfo> boxInfos = FactoryManager.Instance.getFactoryBoxes(factoryInfo.id, MAX_BOXES);
            // Hidden first, then moved to a slot that is for sale. If several slots are for sale,
            // the last one wins.
            buyBoxButton.gameObject.SetActive(false);
            for (int i = 0; i < MAX_BOXES; i++)
            {
                FactoryPieceInfo info = boxInfos[i];
                if (info.isAvailable)
                {
                    getBox(i).refreshRow(info);
                }
                else if (hasBox(i))
                {
                    // Views of slots that are no longer available are destroyed, so the array
                    // matches the data.
                    Destroy(boxes[i].gameObject);
                    boxes[i] = null;
                }
                if (info.isForSale)
                {
                    buyBoxButton.gameObject.SetActive(true);
                    buyBoxButton.transform.localPosition = i < boxesPosition.Count ? (Vector3)boxesPosition[i] : Vector3.zero;
                    buyBoxButton.refreshBox(info);
                }
            }

            List<FactoryPieceInfo> shelfInfos = FactoryManager.Instance.getFactoryShelves(factoryInfo.id, shelves.Count);
            bool hasFreeShelf = false;
            bool hasProductOnShelf = false;
            for (int i = 0; i < shelves.Count; i++)
            {
                shelves[i].refreshRow(shelfInfos[i]);
                // A free shelf is one that is available and empty. When there is none, the box
                // animations show the no-free-shelves state.
                hasFreeShelf |= shelfInfos[i].isAvailable && shelfInfos[i].productInside == null;
                hasProductOnShelf |= shelfInfos[i].productInside != null;
            }
            boxAnimations.setShowNoFreeShelves(!hasFreeShelf);

            refreshActiveProduct();

            // The gather tutorial follows the speed-up step as soon as a product is on a shelf.
            if (hasProductOnShelf && tutorialStep == TUTORIAL_SPEED_UP_STEP)
            {
                tutorialStep = TUTORIAL_GATHER_STEP;
                BuilderTutorial_FactoryGather.startTutorial(this, success => { });
            }
        }

        private void refreshActiveProduct()
        {
            FactoryActiveProductState state = FactoryManager.Instance.getActiveProductState(factoryInfo.id);
            // With no active product, the area is hidden and the active box view is destroyed.
            if (state.product == null)
            {
                activeBoxStateLayout.setState(FactoryActiveBoxeStates.Hide);
                if (activeBox != null)
                {
                    Destroy(activeBox.gameObject);
                    activeBox = null;
                }
                return;
            }

            activeBoxStateLayout.setState(FactoryActiveBoxeStates.Show);
            if (activeBox == null)
            {
                // The active box view lives outside the boxes array, at activeBoxPosition.
                activeBox = NGUITools.AddChild(boxesRoot.gameObject, prefabBox).GetComponent<FactoryBoxItem>();
                activeBox.getTweenNode().setPosition(activeBoxPosition);
            }
            activeBox.refreshRow(new FactoryPieceInfo { isAvailable = true, productInside = state.product });
            // Remaining time is clamped at zero, so a finished product shows zero rather than a
            // negative time.
            activeTimeLabel.text = TimeFormatMS.formatTime(Math.Max(0L, state.productionEndTime - TimeUtilsMS.Now));
            speedUpPrice.setPrice(state.speedUpPrice);
            // Speed-up is offered only while production is unfinished.
            speedUpButton.gameObject.SetActive(!state.isFinished);

            // The first active product seen after the create step moves the tutorial on to
            // speed-up.
            if (tutorialStep == TUTORIAL_CREATE_STEP)
            {
                tutorialStep = TUTORIAL_SPEED_UP_STEP;
                BuilderTutorial_FactorySpeedUp.startTutorial(this, success => { });
            }
        }

        // Each second: a finished product goes to a free shelf, the next box starts.
        private void onEachSecond()
        {
            if (animationModeRequests > 0 || factoryInfo == null)
                return;
            FactoryActiveProductState state = FactoryManager.Instance.getActiveProductState(factoryInfo.id);
            int freeShelf = FactoryManager.Instance.getFreeShelfId(factoryInfo.id);
            // Moving to a shelf also needs a free shelf and an existing active box view. If no
            // move or shift applies, only the timer and price are refreshed.
            if (state.product != null && state.isFinished && freeShelf >= 0 && activeBox != null)
                boxAnimations.startMoveToShelfAnimation(freeShelf);
            else if (FactoryManager.Instance.canShiftBoxesToActiveProduct(factoryInfo.id))
                boxAnimations.startMakeActiveProductAnimation();
            else
                refreshActiveProduct();
        }

        private void onSpeedUpClick()
        {
            FactoryActiveProductState state = FactoryManager.Instance.getActiveProductState(factoryInfo.id);
            // Ignored when there is no active product. The hook fires before the animation, which
            // receives the current price.
            if (state.product == null)
                return;
            if (hookOnSpeedUp != null)
                hookOnSpeedUp();
            boxAnimations.speedUpAndStartMoveToShelfAnimation(state.speedUpPrice);
        }

        private void OnEnable()
        {
            // Listeners are attached only while the pop-up is enabled and removed in OnDisable.
            FactoryManager.Instance.signalOnFactoryUpdated.AddListener(refreshFactory);
            EachSecond.Instance.signalEachSecond.AddListener(onEachSecond);
        }

        private void OnDisable()
        {
            FactoryManager.Instance.signalOnFactoryUpdated.RemoveListener(refreshFactory);
            EachSecond.Instance.signalEachSecond.RemoveListener(onEachSecond);
        }

        protected override void onPopUpFullyVisible()
        {
            // The create tutorial starts on the first full show, only while the stored step is
            // below 1.
            if (tutorialStep < TUTORIAL_CREATE_STEP)
            {
                tutorialStep = TUTORIAL_CREATE_STEP;
                BuilderTutorial_FactoryCreate.startTutorial(this, success => { });
            }
        }

        public static void createPopUp(GameScene parent, Params args, Callback<FactoryPopUp> callback)
        {
            // Loads the pop-up by name and initialises it before the caller's callback receives
            // it.
            openPopUp<FactoryPopUp>(parent, "FactoryPopUp", popup =>
            {
                popup.init(args);
                callback(popup);
            });
        }
    }
}
