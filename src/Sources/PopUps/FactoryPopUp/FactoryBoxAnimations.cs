/*
 * Drives the factory pop-up's animations and purchase flows: dragging a product into the queue of
 * boxes, shifting queued boxes forward, moving a finished product to a shelf and from a shelf to
 * the barn, and buying extra boxes or shelves. Each move first plays tweens on the pop-up's
 * widgets with animation mode enabled. After BOX_MOVEMENT_ANIMATION_DURATION it commits the change
 * through FactoryManager and disables animation mode again. Purchases go through the crystal or
 * missing-product routes, and the game state changes only inside their success callbacks. init
 * must run first, because every manager call reads factoryInfo.id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sources.Builder.Barn;
using Sources.Builder.Factory;
using Sources.Builder.Barn.Routes;
using Sources.Builder.Entities;
using Sources.Economics.Crystals.Routes;
using Sources.Economics.Experience;
using Sources.Economics.Experience.UI;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;

namespace Sources.PopUps.FactoryPopUp
{
    public class FactoryBoxAnimations : MonoBehaviour
    {
        /// <summary>
        /// Shows the "queue full" or "no shelf space" message, and is hidden when neither flag is
        /// set.
        /// </summary>
        public CandyLabel fullLabel;
        public FactoryPopUp factoryPopUp;

        private FactoryInfo factoryInfo;

        /// <summary>
        /// Length in seconds of every box, shelf and barn move here, and of the delay before each
        /// model commit.
        /// </summary>
        private const float BOX_MOVEMENT_ANIMATION_DURATION = 0.5f;

        //------------------------------//
        //       Animation Helpers      //
        //------------------------------//

        private static CallbackSuccess emptyCallback;

        [NonSerialized]
        private FactoryBoxItem activePreviewBox;

        [NonSerialized]
        bool isSomethingOverDropZone = false;

        /// <summary>
        /// Slot index that a dragged product would go to, taken when a drag starts; -1 means the
        /// queue has no free box, and then no preview is shown.
        /// </summary>
        int addToBoxFreeBoxId = -1;

        [NonSerialized]
        bool showNoFreeBoxes = false;
        
        [NonSerialized]
        bool showNoFreeShelf = false;
        /// <summary>
        /// While true, the shelf message is suppressed but the label stays active with empty text.
        /// </summary>
        bool hideNoFreeShelfMeesage;

        public ExperienceFlyAnimation experienceFlyAnimation;

        //------------------------------//
        //       Public Functions       //
        //------------------------------//

        public void init(FactoryInfo newFactoryInfo)
        {
            factoryInfo = newFactoryInfo;
            updateFullLabel();
        }

        void updateFullLabel()
        {
            // The queue-full text wins when both flags are set. If only the shelf flag is set
            // while hideNoFreeShelfMeesage is true, the label is shown with an empty string.
            if (showNoFreeBoxes || showNoFreeShelf)
            {
                fullLabel.gameObject.SetActive(true);
                if (showNoFreeBoxes)
                {
                    fullLabel.text = Translation._("The queue of products is full");
                }
                else if (showNoFreeShelf && !hideNoFreeShelfMeesage)
                {
                    fullLabel.text = Translation._("There is no free space on shelves");
                } else
                {
                    fullLabel.text = string.Empty;
                }
            }
            else
            {
                fullLabel.gameObject.SetActive(false);
            }
        }

        public void setShowNoFreeBoxes(bool value)
        {
            // The label is redrawn only when the flag actually changes, so repeated calls with the
            // same value cost nothing.
            if (showNoFreeBoxes != value)
            {
                showNoFreeBoxes = value;
                updateFullLabel();
            }
        }

        public void setShowNoFreeShelves(bool value)
        {
            if (showNoFreeShelf != value)
            {
                showNoFreeShelf = value;
                updateFullLabel();
            }
        }

        public void onAddToBoxFinished()
        {
            hideNoFreeShelfMeesage = false;
            updateFullLabel();
        }

        public void onAddToBoxStarted()
        {
            hideNoFreeShelfMeesage = true;
            updateFullLabel();
        }

        // Box Preview

        void showProductInBoxPreview(BarnProduct product)
        {
            // The preview box is looked up once per hover and cached until stopProductInBoxPreview
            // clears it. It is only reached when addToBoxFreeBoxId is non-negative.
            if (activePreviewBox == null)
            {
                activePreviewBox = factoryPopUp.getBox(addToBoxFreeBoxId);
            }

            activePreviewBox.startPreview(product);
        }

        void stopProductInBoxPreview()
        {
            if (activePreviewBox != null)
            {
                activePreviewBox.stopPreview();
                activePreviewBox = null;
            }
        }

        // Box Drag and Drop

        public void onAddToBoxDragAndDropStarted()
        {
            // A negative id means every box is taken; the queue-full message stays up until the
            // drag finishes.
            addToBoxFreeBoxId = FactoryManager.Instance.getFreeBoxId(factoryInfo.id);
            if (addToBoxFreeBoxId < 0)
            {
                setShowNoFreeBoxes(true);
            }
            factoryPopUp.enableAnimationMode();
        }

        public void onAddToBoxDragAndDropFinished()
        {
            setShowNoFreeBoxes(false);
            factoryPopUp.disableAnimationMode();
        }
            
        void addProductToBox(BarnProduct product)
        {
            FactoryManager.Instance.addProductToBox(factoryInfo.id, product);
            SoundManager.playEffect(this.factoryPopUp.soundOnStartProducting);
        }

        void checkIngredientsAndAddProductToBox(BarnProduct product)
        {
            // With nothing missing, the product is queued at once. Otherwise the missing
            // ingredients go to the buy route, and the product is added only if that purchase
            // reports success.
            List<ProductQuantity> missingIngredients = BarnManager.Instance.getMissingIngredients(product.ingredients);
            if (missingIngredients.Count == 0)
            {
                // We have all necessary ingredients
                addProductToBox(product);
            }
            else
            {
                // Miss product quantities that we need to buy
                BuyMissingBarnProductsRoute.buyMissingProducts(missingIngredients, new PurchaseReferer(RefererCategory.BuilderFactory, "BuilderFactory_AddToBox"),
                    new CallbackSuccess((success) =>
                    {
                        if (success)
                        {
                            addProductToBox(product);
                        }
                    }));
            }
        }

        // Boxes Movement

        void animateBoxMovement(FactoryBoxItem box, Vector2 targetPosition)
        {
            UTweenManager tweenManager = this.factoryPopUp.tween;
            UTweenable tweenNode = box.getTweenNode();

            // Stopping running position tweens first keeps an earlier move from fighting the new
            // target when boxes shift again mid-animation.
            tweenManager.stopAllActionsByField(tweenNode, UTweenAction.Field.Position);
            tweenManager.runAction(tweenNode, UTweenAction.MoveTo(BOX_MOVEMENT_ANIMATION_DURATION, targetPosition), 0);
        }

        void animateBoxCreation(FactoryBoxItem box)
        {
            UTweenManager tweenManager = this.factoryPopUp.tween;
            UTweenable tweenNode = box.getTweenNode();

            // The box starts at zero scale so that the ease-in grows it to full size.
            tweenNode.setScale(Vector2.zero);
            tweenManager.stopAllActionsByField(tweenNode, UTweenAction.Field.Scale);
            tweenManager.runAction(tweenNode, UTweenAction.Ease(Easing.EaseIn, UTweenAction.ScaleTo(BOX_MOVEMENT_ANIMATION_DURATION, 1f)), 0);
        }
            
        public void startMakeActiveProductAnimation()
        {
            factoryPopUp.enableAnimationMode();

            int freeBoxId = -1;

            // Walks the six queue slots and moves each occupied one forward: slot 0 becomes the
            // active box, and slot i moves to i-1. For example, with boxes in slots 0, 1 and 2,
            // box 0 goes to activeBoxPosition, 1 goes to 0, 2 goes to 1, and freeBoxId ends as 2.
            for (int i = 0; i < 6; ++i)
            {
                if (factoryPopUp.hasBox(i))
                {
                    freeBoxId = i;
                    FactoryBoxItem box = factoryPopUp.getBox(i);
                    // The slot is cleared before the box is placed at its new index, so a box is
                    // never registered in two slots.
                    factoryPopUp.moveBox(i, null);
                    if (i == 0)
                    {
                        factoryPopUp.setActiveBox(box);
                        animateBoxMovement(box, factoryPopUp.activeBoxPosition);
                    }
                    else
                    {
                        int newIndex = i - 1;
                        factoryPopUp.moveBox(newIndex, box);
                        animateBoxMovement(box, factoryPopUp.boxesPosition[newIndex]);
                    }
                }
            }

            if (freeBoxId >= 0) //нашли свободную ячейку
            {
                // The last slot that held a box is now vacated; its widget is reset to an open,
                // empty box and scaled in.
                FactoryBoxItem box = factoryPopUp.getBox(freeBoxId);
                box.refreshRow(new FactoryPieceInfo { isAvailable = true, productInside = null });
                animateBoxCreation(box);
            }

            // The model update waits for the tweens to finish, so the UI and FactoryManager state
            // agree again only after the delay.
            factoryPopUp.tween.delayTime(BOX_MOVEMENT_ANIMATION_DURATION, finishBoxesMovement);
        }

        private void finishBoxesMovement()
        {
            // Commits the shift that startMakeActiveProductAnimation already showed, then unlocks
            // the pop-up.
            FactoryManager.Instance.moveBoxFromQueueToActive(factoryInfo.id);
            factoryPopUp.disableAnimationMode();
        }
            
        // Drop Zone

        public void onAddToBoxDroppedOverZone(BarnProduct product)
        {
            checkIngredientsAndAddProductToBox(product);
        }

        public void onAddToBoxOverDropZone(BarnProduct product)
        {
            // Hover events may repeat while the drag stays over the zone; the flag makes the
            // preview start once per entry.
            if (!isSomethingOverDropZone)
            {
                isSomethingOverDropZone = true;
                if (addToBoxFreeBoxId >= 0)
                {
                    showProductInBoxPreview(product);
                }
            }
        }

        public void onAddToBoxOutOfDropZone()
        {
            if (isSomethingOverDropZone)
            {
                isSomethingOverDropZone = false;
                stopProductInBoxPreview();
            }
        }

        // ------------ Speed Up -----------------
        public void speedUpAndStartMoveToShelfAnimation(int crystalsPrice)
        {
            // The shelf id is chosen before the crystal purchase and captured by the callback.
            // Nothing happens without a free shelf or an active product.
            int freeShelfId = FactoryManager.Instance.getFreeShelfId(factoryInfo.id);
            if (freeShelfId >= 0)
            {
                FactoryActiveProductState productState = FactoryManager.Instance.getActiveProductState(factoryInfo.id);
                if (productState.product != null)
                {
                    PurchaseReferer referer = new PurchaseReferer(RefererCategory.BuilderFactory, "BuilderFactory_SpeedUp");
                    EnsureEnoughCrystalsRoute.ensureEnough(crystalsPrice, referer,
                        new CallbackSuccess((success) =>
                            {
                                // isFinished is read when the callback runs. A product that
                                // finished during the purchase flow moves to the shelf with price
                                // 0, whatever the purchase result.
                                if (productState.isFinished)
                                {
                                    startMoveToShelfAnimation(freeShelfId, 0);
                                }
                                else if (success)
                                {
                                    // The crystal price is passed on so that
                                    // FactoryManager.moveToShelf receives it when the animation
                                    // ends.
                                    startMoveToShelfAnimation(freeShelfId, crystalsPrice);
                                
                                    AnalyticsManager.Instance.logInnerCurrencyUsage(crystalsPrice, PaymentCurrency.Crystals, referer);
                                }
                            }));
                }
            }
        }
            
        // ------------ Move to Barn -----------------

        public void startMoveToBarn(int shelfId)
        {
            FactoryPieceInfo shelfContent = FactoryManager.Instance.getShelfContent(factoryInfo.id, shelfId);
            // An empty shelf does nothing. A product that the barn cannot store opens the
            // full-barn route instead of animating.
            if (shelfContent.productInside != null)
            {
                BarnProduct product = shelfContent.productInside;
                if (FactoryManager.Instance.hasEnoughStorageInBarnForNewProduct(product))
                {
                    showMoveToBarnAnimation(shelfId, product);
                }
                else
                {
                    showBarnIsFull();
                }
            }
        }

        void showMoveToBarnAnimation(int shelfId, BarnProduct product)
        {
            factoryPopUp.enableAnimationMode();

            UTweenManager tweenManager = this.factoryPopUp.tween;
            FactoryShelfItem shelf = factoryPopUp.shelves[shelfId];
            // The shelf button stays disabled until finishMoveToBarnAnimation, so repeated taps
            // cannot start a second move of the same product.
            shelf.meButton.isEnabled = false;
            UI2DSprite sprite = shelf.productSprite;
            UTweenable iconNode = NGUITools.AddMissingComponent<UTweenable>(sprite.gameObject);
            
            tweenManager.stopAllActionsByField(iconNode, UTweenAction.Field.Scale);
            // After shrinking over 0.4s, the icon is put back to scale 1 and hidden, so the shelf
            // sprite is ready when it shows a product again.
            tweenManager.runAction(iconNode, UTweenAction.ScaleTo(0.4f, 0f).then(UTweenAction.CallFunc(
                () =>
                {
                    iconNode.setScale(Vector2.one);
                    iconNode.gameObject.SetActive(false);
                })), 0);
            
            experienceFlyAnimation.flyExperienceWithProduct(shelf.transform, product.experience, product);
            
            // The barn transfer is committed only after the delay, while the experience fly
            // animation runs alongside.
            tweenManager.delayTime(BOX_MOVEMENT_ANIMATION_DURATION, () => { finishMoveToBarnAnimation(shelf, shelfId); });
        }

        private void finishMoveToBarnAnimation(FactoryShelfItem shelf, int shelfId)
        {
            shelf.meButton.isEnabled = true;
            FactoryManager.Instance.moveToBarnFromShelf(factoryInfo.id, shelfId);
            factoryPopUp.disableAnimationMode();
        }

        private void showBarnIsFull()
        {
            // The callback ignores the result; the route is only shown.
            BarnIsFullRoute.startFullBarnRoute(new CallbackSuccess((success) => {}));
        }

        // ------------ Move to Shelf -----------------
        public void startMoveToShelfAnimation(int freeShelfId, int crystalsPrice = 0)
        {
            factoryPopUp.enableAnimationMode();

            FactoryShelfItem shelfItem = factoryPopUp.shelves[freeShelfId];
            // The active box is read before setActiveBox(null) clears it in the pop-up.
            var activeBox = factoryPopUp.getActiveBox();
            factoryPopUp.setActiveBox(null);
            UI2DSprite sprite = activeBox.productSprite;
            // The product sprite is reparented under the target shelf just before it is tweened to
            // Vector2.zero.
            sprite.transform.parent = shelfItem.transform;

            UTweenManager tweenManager = this.factoryPopUp.tween;
            UTweenable boxTweenNode = activeBox.getTweenNode();
            UTweenable iconNode = NGUITools.AddMissingComponent<UTweenable>(sprite.gameObject);

            factoryPopUp.activeBoxStateLayout.setState(FactoryPopUp.FactoryActiveBoxeStates.Hide);

            // Both the sprite and the box are removed from their parents when their tweens end, so
            // neither widget is reused after this move.
            tweenManager.runAction(iconNode, UTweenAction.MoveTo(BOX_MOVEMENT_ANIMATION_DURATION, Vector2.zero).then(UTweenAction.RemoveFromParent()), 0);

            tweenManager.stopAllActionsByField(boxTweenNode, UTweenAction.Field.Scale);
            tweenManager.runAction(boxTweenNode, UTweenAction.ScaleTo(BOX_MOVEMENT_ANIMATION_DURATION, Vector2.zero).then(UTweenAction.RemoveFromParent()), 0);

            tweenManager.delayTime(BOX_MOVEMENT_ANIMATION_DURATION, () => { finishMoveToShelfAnimation(freeShelfId, crystalsPrice); });
        }

        private void finishMoveToShelfAnimation(int freeShelfId, int crystalsPrice)
        {
            // crystalsPrice is 0 for a normal collect and the speed-up price when crystals were
            // spent.
            FactoryManager.Instance.moveToShelf(factoryInfo.id, freeShelfId, crystalsPrice);
            factoryPopUp.disableAnimationMode();
        }
            
        // ------------ Buy Box and Shelf -----------------
        private void startBuyExtension(FactoryExtensionType type)
        {
            FactoryPieceInfo info = FactoryManager.Instance.getExtensionPrice(factoryInfo.id, type);
            // Extensions that are not for sale are ignored. The price is read before the purchase
            // and reused for the analytics log.
            if (info.isForSale)
            {
                string context = null;
                // Any other extension type leaves the context null.
                switch (type)
                {
                    case FactoryExtensionType.ExtendBoxes:
                        context = "BuilderFactory_BuyBox";
                        break;
                    case FactoryExtensionType.ExtendShelves:
                        context = "BuilderFactory_BuyShelf";
                        break;
                }
                
                PurchaseReferer referer = new PurchaseReferer(RefererCategory.BuilderFactory, context);
                EnsureEnoughCrystalsRoute.ensureEnough(info.purchasePrice, referer,
                    new CallbackSuccess((success) =>
                        {
                            // The extension is bought, the sound played and the spend logged only
                            // when the crystal route reports success.
                            if (success)
                            {
                                FactoryManager.Instance.buyExtension(factoryInfo.id, type);
                                SoundManager.playEffect(this.factoryPopUp.soundOnUpgrade);
                                
                                AnalyticsManager.Instance.logInnerCurrencyUsage(info.purchasePrice, PaymentCurrency.Crystals, referer);
                            }
                        }));
            }
        }

        public void startBuyBox()
        {
            startBuyExtension(FactoryExtensionType.ExtendBoxes);
        }

        public void startBuyShelf()
        {
            startBuyExtension(FactoryExtensionType.ExtendShelves);
        }
    }
}
