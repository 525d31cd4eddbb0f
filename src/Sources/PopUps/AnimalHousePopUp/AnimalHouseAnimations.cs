/*
 * Handles the player's actions inside an animal house pop-up. It highlights the animal under a
 * dragged feed icon and starts production on drop. It shows a speed-up widget beside a producing
 * animal, collects finished products into the barn, and buys extra animal slots. Two fields carry
 * state between calls: the item under the touch during a drag, and the item whose speed-up widget
 * is shown. init must run first, because every action passes the stored house info to
 * AnimalHouseManager.
 */
using Sources.Economics.Crystals.Routes;
using Sources.Economics.Experience.UI;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;
using Sources.Builder.AnimalHouse;
using UnityEngine;


namespace Sources.PopUps.AnimalHousePopUp
{
    public class AnimalHouseAnimations : MonoBehaviour
    {
        public AnimalHousePopUp animalHousePopUp;
        /// <summary>
        /// House whose animals this component acts on; set by init and passed to every
        /// AnimalHouseManager call.
        /// </summary>
        private Sources.Builder.Entities.AnimalHouseInfo animalHouseInfo;

        // текущий, над которым клей
        private AnimalItem itemUnderTouch;

        // tooltip для него
        private AnimalItem itemStatusVisibleFor;

        /// <summary>
        /// Plays the flight of the experience and product icons from an animal's transform when its
        /// product is collected.
        /// </summary>
        public ExperienceFlyAnimation experienceFlyAnimation;


        /// <summary>
        /// Starts with the speed-up widget hidden, then subscribes to it: its upgrade click speeds
        /// up the item currently showing the widget, and its timeout hides the widget. Listeners
        /// are added on each call, not replaced.
        /// </summary>
        public void init(Builder.Entities.AnimalHouseInfo newAnimalHouseInfo)
        {
            animalHouseInfo = newAnimalHouseInfo;
            animalHousePopUp.speedUpWidget.gameObject.SetActive(false);
            animalHousePopUp.speedUpWidget.signalOnUpgradeClick.AddListener(speedUpCurrentItem);
            animalHousePopUp.speedUpWidget.signalOnTimeOut.AddListener(hideItemStatus);
        }

        /// <summary>
        /// True only for a non-null item whose animal is in the Free state; the same test decides
        /// both the drag highlight and whether a drop may start production.
        /// </summary>
        private bool canShowPreview(AnimalItem item)
        {
            if (item != null)
            {
                var itemInfo = item.getAnimalInfo();
                if (itemInfo.state == Builder.AnimalHouse.AnimalHousePieceInfo.State.Free)
                {
                    return true;
                }
            }
            return false;
        }

        private bool canStartProducing(AnimalItem item)
        {
            return canShowPreview(item);
        }

        private void startProducing(AnimalItem item)
        {
            // The id is read before any purchase so the callback below starts production for this
            // animal.
            int animalId = item.getAnimalId();
            var missingProduct = Sources.Builder.AnimalHouse.AnimalHouseManager.Instance.getMissingIngredients(
                                     animalHouseInfo);

            // A non-null result from getMissingIngredients is bought through the barn route first,
            // and production starts only if that purchase reports success; on failure the animal
            // stays Free.
            if (missingProduct != null)
            {
                var referer = new PurchaseReferer(RefererCategory.BuilderAnimalHouse, "BuilderAnimalHouse_StartProducing");
                Sources.Builder.Barn.Routes.BuyBarnProductRoute.buyProduct(missingProduct, referer, (bool success) => {
                    if (success)
                    {
                        finishStartProducing(animalId);
                    }
                });
            }
            else
            {
                finishStartProducing(animalId);
            }
        }

        private void finishStartProducing(int animalId)
        {
            Sources.Builder.AnimalHouse.AnimalHouseManager.Instance.startProducing(animalHouseInfo.id, animalId);
            SoundManager.playEffect(animalHousePopUp.soundOnStartProducting);
        }

        /// <summary>
        /// Called when a drag ends; acts on the item last recorded by setUnderTouchItem, so nothing
        /// happens if the drop was not over a Free animal.
        /// </summary>
        public void onDropProduct()
        {
            if (canStartProducing(itemUnderTouch))
            {
                startProducing(itemUnderTouch);
            }
        }

        /// <summary>
        /// Only this method changes itemStatusVisibleFor. Passing the item already shown does
        /// nothing, so the widget is not rebuilt. Null hides the widget. Otherwise the widget is
        /// filled with the product title, the full production time and this animal's end time, then
        /// moved to the item's speedUpPlace. That world position is converted into the local space
        /// of the widget's parent.
        /// </summary>
        private void setItemStatusNear(AnimalItem item)
        {
            if (item != itemStatusVisibleFor)
            {
                itemStatusVisibleFor = item;
                AnimalSpeedUpPopUp widget = animalHousePopUp.speedUpWidget;

                if (itemStatusVisibleFor == null)
                {
                    widget.gameObject.SetActive(false);
                }
                else
                {
                    widget.gameObject.SetActive(true);
                    var itemInfo = item.getAnimalInfo();
                    widget.createSpeedUpPopUp(new AnimalSpeedUpPopUp.Params {
                        productTitle = animalHousePopUp.producedProduct.title,
                        duration = animalHousePopUp.producedProduct.productionTime,
                        endTime = itemInfo.productionEndTime
                    });
                    Vector3 pos = widget.transform.parent.InverseTransformPoint(item.speedUpPlace.position);
                    widget.transform.localPosition = pos;
                }
            }
        }

        /// <summary>
        /// Clicking the item whose widget is already shown hides it, and clicking another item
        /// moves the widget there; null is ignored.
        /// </summary>
        public void toggleItemStatus(AnimalItem item)
        {
            if (item != null)
            {
                if (itemStatusVisibleFor != item)
                {
                    setItemStatusNear(item);
                }
                else
                {
                    hideItemStatus();
                }
            }
        }

        public void hideItemStatus()
        {
            setItemStatusNear(null);
        }

        /// <summary>
        /// Only a FinishedProducing animal can be collected; if the barn has no room the full-barn
        /// route opens and the product stays with the animal.
        /// </summary>
        public void startCollectProduct(AnimalItem item)
        {
            Sources.Builder.AnimalHouse.AnimalHousePieceInfo animalInfo = item.getAnimalInfo();
            if (animalInfo.state != Sources.Builder.AnimalHouse.AnimalHousePieceInfo.State.FinishedProducing)
            {
                return;
            }

            if (Sources.Builder.AnimalHouse.AnimalHouseManager.Instance.hasEnoughStorageInBarnForNewProduct(animalHouseInfo))
            {
                // Zero crystals marks an ordinary collection rather than a paid speed-up.
                showMoveToBarnAnimation(item, 0);
            }
            else
            {
                showBarnIsFull();
            }
        }

        /// <summary>
        /// Listener for the widget's upgrade click; the crystal amount comes from the widget and
        /// applies to whichever item currently shows it.
        /// </summary>
        private void speedUpCurrentItem(int crystals)
        {
            if (itemStatusVisibleFor != null)
            {
                speedUpProduct(itemStatusVisibleFor, crystals);
            }
        }

        /// <summary>
        /// Only a Producing animal can be sped up. Once the crystal route returns, the product is
        /// collected with that crystal amount, and the crystal usage is logged only when the
        /// collection goes through.
        /// </summary>
        public void speedUpProduct(AnimalItem item, int crystals)
        {
            var itemInfo = item.getAnimalInfo();
            if (itemInfo.state != Sources.Builder.AnimalHouse.AnimalHousePieceInfo.State.Producing)
            {
                return;
            }

            PurchaseReferer referer = new PurchaseReferer(RefererCategory.BuilderAnimalHouse, "BuilderAnimalHouse_SpeedUp");
            EnsureEnoughCrystalsRoute.ensureEnough(crystals, referer, (bool success) =>
            {
                if (showMoveToBarnAnimation(item, crystals))
                {
                    AnalyticsManager.Instance.logInnerCurrencyUsage(crystals, PaymentCurrency.Crystals, referer);
                }
            });
        }


        /// <summary>
        /// The product is looked up before collectProduct so its experience value is available for
        /// the animation. Returns whether the manager accepted the collection; the fly animation
        /// plays only in that case.
        /// </summary>
        private bool showMoveToBarnAnimation(AnimalItem item, int crystals)
        {
            var itemProduct = Sources.Builder.AnimalHouse.AnimalHouseManager.Instance.getAnimalHouseProduct(animalHouseInfo);

            if (Sources.Builder.AnimalHouse.AnimalHouseManager.Instance.collectProduct(animalHouseInfo, item.getAnimalId(), crystals))
            {
                experienceFlyAnimation.flyExperienceWithProduct(item.transform, itemProduct.experience, itemProduct);
                return true;
            }
            return false;
        }

        private void showBarnIsFull()
        {
            Sources.Builder.Barn.Routes.BarnIsFullRoute.startFullBarnRoute((bool success) => { });
        }

        /// <summary>
        /// A click on a Producing animal toggles its speed-up widget; a click in any other state
        /// hides whatever widget is open.
        /// </summary>
        public void onAnimalClick(AnimalItem item)
        {
            var itemInfo = item.getAnimalInfo();
            if (itemInfo.state == Sources.Builder.AnimalHouse.AnimalHousePieceInfo.State.Producing)
            {
                toggleItemStatus(item);
            }
            else
            {
                hideItemStatus();
            }
        }

        /// <summary>
        /// Keeps at most one item highlighted: the previous item loses its preview before the new
        /// one is stored, and the new one gains it only if Free. Passing null clears the highlight.
        /// </summary>
        public void setUnderTouchItem(AnimalItem item)
        {
            if (item != itemUnderTouch)
            {
                if (itemUnderTouch != null)
                {
                    itemUnderTouch.setPreview(false);
                }
                itemUnderTouch = item;
                if (canShowPreview(itemUnderTouch))
                {
                    itemUnderTouch.setPreview(true);
                }
            }

        }

        /// <summary>
        /// The extension piece is offered only in the ForSale state. Its purchasePrice in crystals
        /// is ensured first; on success the extension is bought, the upgrade sound plays and the
        /// spend is logged.
        /// </summary>
        public void startBuyUpgrade(AnimalItem item)
        {
            var animalPiece = Sources.Builder.AnimalHouse.AnimalHouseManager.Instance.getExtensionPrice(animalHouseInfo);
            if (animalPiece.state == Sources.Builder.AnimalHouse.AnimalHousePieceInfo.State.ForSale)
            {
                var referer = new PurchaseReferer(RefererCategory.BuilderFactory, "BuilderAnimalHouse_Upgrade");
                EnsureEnoughCrystalsRoute.ensureEnough(animalPiece.purchasePrice, referer, (bool success) => {
                    if (success)
                    {
                        Sources.Builder.AnimalHouse.AnimalHouseManager.Instance.buyExtension(animalHouseInfo);
                        SoundManager.playEffect(animalHousePopUp.soundOnUpgrade);

                        AnalyticsManager.Instance.logInnerCurrencyUsage(animalPiece.purchasePrice, PaymentCurrency.Crystals, referer);
                    }
                });
            }
        }
    }
}
