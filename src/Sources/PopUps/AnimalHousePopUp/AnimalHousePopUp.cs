/*
 * Pop-up for one animal house. createPopUp opens it and calls init, which loads the produced and
 * ingredient products, wires the signals of all six animal slots and draws the house. Redraws come
 * from the manager's update signal and from a once-per-second check that redraws only when an
 * animal's state differs from its slot. Both are skipped while animation-mode requests are
 * outstanding. Tutorial progress is kept in key-value storage and advances through three steps:
 * feeding when the pop-up first becomes fully visible, speeding up when an animal starts eating,
 * gathering when an animal reaches FinishedProducing.
 */
using System.Collections.Generic;

using UnityEngine;

using Sources.Builder;
using Sources.Builder.AnimalHouse;
using Sources.Builder.Barn;
using Sources.Builder.Barn.Routes;
using Sources.Builder.Entities;
using Sources.Builder.Tutorials;
using Sources.DeveloperTools.StateLayout;
using Sources.World.Map.Buildings.UI.DraggableScrollView;


namespace Sources.PopUps.AnimalHousePopUp
{
    public class AnimalHousePopUp : PopUp
    {
        /// <summary>
        /// Values equal animal counts, so the clamped count is cast straight to a layout state.
        /// </summary>
        [StateLayoutEnum]
        public enum AnimalsCountState
        {
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6
        }

        public StateLayout animalCountStateLayout;
        /// <summary>
        /// Static hooks, run when set: when an animal starts eating, when a collect click happens,
        /// and when the pop-up is fully visible.
        /// </summary>
        public static CallbackVoid hookOnAnimalStartEating;
        public static CallbackVoid hookOnCollectProduct;
        public static CallbackVoid hookOnPopUpOpened;

        public class Params
        {
            public AnimalHouseInfo animalHouseInfo;
        }

        public UI2DSprite feedSprite;
        public CandyLabel feedCount;
        [System.NonSerialized]
        public UTweenManager tween;

        public AnimalHouseAnimations animalHouseAnimations;
        public AnimalSpeedUpPopUp speedUpWidget;
        public UIPanel overlayPanel;

        public List<AnimalHouseItemBackground> animalsBackgroundsList = new List<AnimalHouseItemBackground>();
        public List<AnimalItem> animalsList = new List<AnimalItem>();

        private Params animalParams;
        private AnimalHouseInfo animalHouseInfo;
        [System.NonSerialized]
        public BarnProduct producedProduct;
        [System.NonSerialized]
        public BarnProduct ingredientProduct;

        public AnimalHouseDragDropIcon ingredientIcon;
        public Transform lockedInfoWidget;
        public CandyLabel lockedProductTitle;
        public CandyLabel lockedLevel;

        [Header("Sounds")]
        public AudioClip soundOnUpgrade;
        public AudioClip soundOnStartProducting;

        /// <summary>
        /// Count of enableAnimationMode calls not yet matched by disableAnimationMode; refreshes
        /// are skipped while it is above zero.
        /// </summary>
        private int animationModeRequests;

        private const int MAX_ANIMALS = 6;

        //tutorial
        private static int mTutorialStep = -1;
        private const string STORAGE_KEY_ANIMAL_HOUSE_TUTORIAL_STEP = "animalHouseTutorialStep";
        private const int ANIMAL_TUTORIAL_FEED_STEP = 1;
        private const int ANIMAL_TUTORIAL_SPEED_UP_STEP = 2;
        private const int ANIMAL_TUTORIAL_GATHER_STEP = 3;

        /// <summary>
        /// -1 in the static cache means not yet loaded, so the getter reads storage with a default
        /// of 0. The setter updates the cache and storage together, so the step is shared by every
        /// pop-up instance.
        /// </summary>
        private static int tutorialStep
        {
            get
            {
                if (mTutorialStep != -1)
                {
                    return mTutorialStep;
                }
                return KeyValue.readInt(STORAGE_KEY_ANIMAL_HOUSE_TUTORIAL_STEP, 0);
            }
            set
            {
                mTutorialStep = value;
                KeyValue.writeInt(STORAGE_KEY_ANIMAL_HOUSE_TUTORIAL_STEP, value);
            }
        }

        /// <summary>
        /// A step counts as done once the stored step reaches it, so setting a later step also
        /// marks the earlier ones done.
        /// </summary>
        private static bool isFeedAnimalsTutorialCompleted()
        {
            return tutorialStep >= ANIMAL_TUTORIAL_FEED_STEP;
        }
        private static bool isSpeedUpTutorialCompleted()
        {
            return tutorialStep >= ANIMAL_TUTORIAL_SPEED_UP_STEP;
        }
        private static bool isGatherProductTutorialCompleted()
        {
            return tutorialStep >= ANIMAL_TUTORIAL_GATHER_STEP;
        }


        /// <summary>
        /// animalsList must hold at least MAX_ANIMALS items, because all six slots are initialized
        /// and wired whatever the animal count. The overlay panel is placed one depth above the
        /// pop-up.
        /// </summary>
        private void init(Params myParams)
        {
            tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
            animalParams = myParams;
            animalHouseInfo = animalParams.animalHouseInfo;
            producedProduct = AnimalHouseManager.Instance.getAnimalHouseProduct(animalHouseInfo);
            ingredientProduct = AnimalHouseManager.Instance.getAnimalHouseIngredientProduct(animalHouseInfo);
            animalHouseAnimations.init(animalHouseInfo);
            overlayPanel.depth = myDepth + 1;
            title = animalHouseInfo.title;
            initIngredientIcon();
            for (int i = 0; i < MAX_ANIMALS; i++)
            {
                var animalItem = animalsList[i];
                animalItem.init(i, producedProduct);
                animalItem.signalAnimalBuyClick.AddListener(onBuyMoreAnimalsClick);
                animalItem.signalAnimalCollectProductClick.AddListener(onCollectProductClick);
                animalItem.signalAnyAnimalClick.AddListener(onAnimalClick);
                animalItem.signalAnyAnimalStartEating.AddListener(onAnimalStartEating);
            }
            refreshAnimalHouse();
        }

        /// <summary>
        /// A locked ingredient makes the icon undraggable and tints its sprite. The info widget is
        /// filled with the product title and minimum level, and the icon's signals show it only
        /// while the icon is pressed.
        /// </summary>
        private void initIngredientIcon()
        {
            feedSprite.sprite2D = BarnProduct.getIcon(ingredientProduct.id);
            lockedInfoWidget.gameObject.SetActive(false);
            if (AnimalHouseManager.Instance.isProductUnlocked(ingredientProduct))
            {
                ingredientIcon.isLocked = false;
            }
            else
            {
                ingredientIcon.isLocked = true;
                feedSprite.color = ProductDraggableIcon.LockedProductColor;
                lockedProductTitle.text = ingredientProduct.title;
                lockedLevel.text = ingredientProduct.minLevel.ToString();

                ingredientIcon.signalShowInfoWidget.AddListener(() => { lockedInfoWidget.gameObject.SetActive(true); });
                ingredientIcon.signalHideInfoWidget.AddListener(() => { lockedInfoWidget.gameObject.SetActive(false); });
            }
        }

        /// <summary>
        /// Hides the speed-up widget before redrawing. Only the first animalCount slots and
        /// backgrounds are updated, with the count capped at MAX_ANIMALS.
        /// </summary>
        private void refreshAnimalHouse()
        {
            if (animationModeRequests > 0)
            {
                return;
            }

            animalHouseAnimations.hideItemStatus();
            var animalStates = AnimalHouseManager.Instance.getAnimalStates(animalHouseInfo.id);
            int animalCount = animalStates.Count;
            if (animalCount > MAX_ANIMALS)
            {
                animalCount = MAX_ANIMALS;
            }
            for (int i = 0; i < animalCount; i++)
            {
                var animalItem = animalsList[i];
                var itemInfo = animalItem.getAnimalInfo();
                var animalInfo = animalStates[i];
                // Compares the manager's state with what the slot showed before refreshRow updates
                // it. It is true only when the animal has just reached FinishedProducing or the
                // slot had no info yet.
                bool hasChangedTowardsFinishProducing = animalInfo.state == AnimalHousePieceInfo.State.FinishedProducing &&
                    (itemInfo == null || itemInfo.state != AnimalHousePieceInfo.State.FinishedProducing);

                if (!isGatherProductTutorialCompleted() && hasChangedTowardsFinishProducing)
                {
                    // The step is stored before the tutorial starts, so the gather tutorial runs
                    // once.
                    tutorialStep = ANIMAL_TUTORIAL_GATHER_STEP;
                    BuilderTutorial_AnimalHouseGather.startTutorial(this, animalItem, (bool success) => {});
                }

                animalItem.refreshRow(animalInfo);
            }

            // Counts below two use the Two layout; for example, one animal still gets a two-slot
            // layout.
            var animalCountState = animalCount;
            if (animalCountState < 2)
            {
                animalCountState = 2;
            }
            animalCountStateLayout.setState((AnimalsCountState)animalCountState);
            feedCount.text = BarnManager.Instance.getProductQuantity(ingredientProduct.id).ToString();

            for (int backIndex = 0; backIndex < animalCount; backIndex++)
            {
                AnimalHouseItemBackground background = animalsBackgroundsList[backIndex];
                background.refreshRow(backIndex, animalCount);
            }
        }

        /// <summary>
        /// Stops at the first slot whose state differs from the manager's and then does a full
        /// redraw; if nothing changed, no redraw happens.
        /// </summary>
        private void refreshAnimalsStatus()
        {
            if (animationModeRequests > 0)
            {
                return;
            }

            bool needRefresh = false;
            var animalStates = AnimalHouseManager.Instance.getAnimalStates(animalHouseInfo.id);
            int animalCount = animalStates.Count;
            if (animalCount > MAX_ANIMALS)
            {
                animalCount = MAX_ANIMALS;
            }
            for (int i = 0; i < animalCount; i++)
            {
                var animalItem = animalsList[i];
                var animalInfo = animalStates[i];
                var itemInfo = animalItem.getAnimalInfo();
                if (itemInfo == null || itemInfo.state != animalInfo.state)
                {
                    needRefresh = true;
                    break;
                }
            }

            if (needRefresh)
            {
                refreshAnimalHouse();
            }
        }

        private void onAnimalStartEating(AnimalItem item)
        {
            if (hookOnAnimalStartEating != null)
            {
                hookOnAnimalStartEating();
            }

            if (!isSpeedUpTutorialCompleted())
            {
                tutorialStep = ANIMAL_TUTORIAL_SPEED_UP_STEP;
                BuilderTutorial_AnimalHouseSpeedUp.startTutorial(this, item, (bool success) => {});
            }
        }

        /// <summary>
        /// Subscriptions exist only while the pop-up is enabled and are removed in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            AnimalHouseManager.Instance.signalOnAnimalHouseUpdated.AddListener(this.refreshAnimalHouse);
            EachSecond.Instance.signalEachSecond.AddListener(this.refreshAnimalsStatus);
        }
        private void OnDisable()
        {
            AnimalHouseManager.Instance.signalOnAnimalHouseUpdated.RemoveListener(this.refreshAnimalHouse);
            EachSecond.Instance.signalEachSecond.RemoveListener(this.refreshAnimalsStatus);
        }

        protected override void onPopUpFullyVisible()
        {
            if (!isFeedAnimalsTutorialCompleted())
            {
                tutorialStep = ANIMAL_TUTORIAL_FEED_STEP;
                BuilderTutorial_AnimalHouseFeed.startTutorial(this, (bool success) => { });
            }

            if (hookOnPopUpOpened != null)
            {
                hookOnPopUpOpened();
            }
        }

        /// <summary>
        /// Calls must be paired with disableAnimationMode; when the count returns to zero the house
        /// is redrawn to apply updates skipped meanwhile.
        /// </summary>
        public void enableAnimationMode()
        {
            ++animationModeRequests;
        }
        public void disableAnimationMode()
        {
            --animationModeRequests;
            if (animationModeRequests == 0)
            {
                refreshAnimalHouse();
            }
        }

        private void onBuyMoreAnimalsClick(AnimalItem item)
        {
            animalHouseAnimations.startBuyUpgrade(item);
        }

        private void onCollectProductClick(AnimalItem item)
        {
            animalHouseAnimations.startCollectProduct(item);
            if (hookOnCollectProduct != null)
            {
                hookOnCollectProduct();
            }
        }

        private void onAnimalClick(AnimalItem item)
        {
            animalHouseAnimations.onAnimalClick(item);
        }

        /// <summary>
        /// init runs before the caller's callback, so the caller receives a pop-up already set up
        /// for the house.
        /// </summary>
        public static void createPopUp(GameScene parent, Params myParams, Callback<AnimalHousePopUp> callback)
        {
            PopUp.openPopUp<AnimalHousePopUp>(parent, "AnimalHousePopUp", delegate(AnimalHousePopUp popup)
            {
                popup.init(myParams);
                callback(popup);
            });
        }
    }
}
