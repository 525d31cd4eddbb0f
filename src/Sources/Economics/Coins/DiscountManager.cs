/*
 * Chooses discounted additional-moves products and bonus fruit offers. The discount is picked from
 * lives, coins, payment history and time since the last purchase. Fruit offers first try a
 * new-customer set, available only after a first purchase in the session, and fall back to a
 * weighted random set. A static counter remembers the highest offer id whose new-customer offer
 * was used, so that set is not offered again for the same or a lower id.
 */
using System.Collections.Generic;
using Sources.Economics.Sales;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;

namespace Sources.Economics.Coins
{
    public class Discount
    {
        public AdditionalMovesDiscount type;

        public InnerProduct product;

    }

    public class FruitsOffer
    {
        public bool placeNearby;

        public List<OfferFruitType> offerFruitTypes = new List<OfferFruitType>();

        public CallbackVoid hookOnOfferUsed;

        public CallbackVoid hookOnOfferPresented;
    }

    public class DiscountManager
    {
        public static Discount getAdditionalMovesDiscountForLevel()
        {
            int coinsQuantity = CoinsManager.Instance.coinsQuantity;
            int livesQuantity = Sources.Economics.Lives.LifeManager.Instance.lifeQuantity;

            // The last-life discount takes priority: it needs zero lives, no unlimited lives, and
            // fewer coins than that product costs.
            bool isNoLivesDiscountAvailable = (
                livesQuantity == 0 &&
                !Sources.Economics.Lives.LifeManager.Instance.isUnlimitedLives() &&
                coinsQuantity < ProductId_Inner.AdditionalMovesNoLivesDiscount.coinsPrice
            );

            if (isNoLivesDiscountAvailable)
            {
                var discount = new Discount();
                discount.type = AdditionalMovesDiscount.LastLifeDiscount;
                discount.product = ProductId_Inner.AdditionalMovesNoLivesDiscount;
                return discount;
            }

            // No coins discount offer.
            var sinceLastPurchaseMs = SaleManager.Instance.sinceLastPurchaseMs();

            var player = Api.Instance.currentPlayer;
            var purchaseLogQuantity = player.paymentHistory.Count;

            var isNoCoinsAndNeverPurchasedBefore = (
                coinsQuantity < ProductId_Inner.AdditionalMovesDiscount.coinsPrice &&
                purchaseLogQuantity == 0 // never purchased or cleared log
            );

            // True once 72 hours have passed since the last purchase, whatever the coin balance.
            var isInCoinsSaleDuration = sinceLastPurchaseMs >= TimeUtilsMS.hoursToMs(72); 

            // Both remaining cases yield the same NoCoinsDiscount product; if neither holds, there
            // is no discount.
            if (isNoCoinsAndNeverPurchasedBefore)
            {
                var discount = new Discount();
                discount.type = AdditionalMovesDiscount.NoCoinsDiscount;
                discount.product = ProductId_Inner.AdditionalMovesDiscount;
                return discount;
            }
            else if (isInCoinsSaleDuration) // coins-sale duration
            {
                var discount = new Discount();
                discount.type = AdditionalMovesDiscount.NoCoinsDiscount;
                discount.product = ProductId_Inner.AdditionalMovesDiscount;
                return discount;
            }

            return null;
        }

        /// <summary>
        /// Highest additionalMovesId whose new-customer offer was used; being static, it persists
        /// across calls for the life of the process.
        /// </summary>
        private static int newCustomOfferUsed = 0;

        private static FruitsOffer getFruitsOfferForNewCustomer(int additionalMovesId) {
            // Example: after the offer at id 3 is used the counter is 3, so ids 2 and 3 fall
            // through to the normal offer while id 4 still gets this one. Ids below 2 leave offer
            // null.
            if (AnalyticsManager.Instance.madeFirstPurchaseDuringSession && additionalMovesId > newCustomOfferUsed) {
                FruitsOffer offer = null;
                if (additionalMovesId == 2) {
                    offer = new FruitsOffer();
                    offer.offerFruitTypes.Add(OfferFruitType.Super);
                }
                else if (additionalMovesId == 3) {
                    offer = new FruitsOffer();
                    offer.offerFruitTypes.Add(OfferFruitType.Super);
                    offer.offerFruitTypes.Add(OfferFruitType.Bomb);
                    offer.placeNearby = true;
                }
                else if (additionalMovesId > 3) {
                    offer = new FruitsOffer();
                    offer.offerFruitTypes.Add(OfferFruitType.Super);
                    // Even chance of Bomb or Line alongside Super.
                    if (UnityEngine.Random.value >= 0.5f) {
                        offer.offerFruitTypes.Add(OfferFruitType.Bomb);
                    } else {
                        offer.offerFruitTypes.Add(OfferFruitType.Line);
                    }
                }

                if (offer != null) {
                    offer.hookOnOfferPresented = () => {
                        Statistics2.logFlowPoint("LoseLevelOffer", "Show-" + additionalMovesId);
                    };
                    // The counter is raised only on use, so merely showing the offer does not
                    // block it.
                    offer.hookOnOfferUsed = () => {
                        Statistics2.logFlowPoint("LoseLevelOffer", "Used-" + additionalMovesId);
                        if (additionalMovesId > newCustomOfferUsed) {
                            newCustomOfferUsed = additionalMovesId;
                        }
                    };
                }
                return offer;
            }
            return null;
        }

        /// <summary>
        /// Draws a type from cumulative thresholds: with 0.1 and 0.4, a roll of 0.05 gives Super,
        /// 0.3 gives Bomb and 0.7 gives Line. A type already in the list is redrawn, up to 100
        /// draws; if every draw repeats, nothing is added.
        /// </summary>
        private static void appendToOffer(List<OfferFruitType> existing, float superProbability, float bombProbability, float lineProbability) {
            var offerFruitType = OfferFruitType.Line;
            var attempts = 0;
            do {
                var rand = UnityEngine.Random.value;
                if (rand <= superProbability) {
                    offerFruitType = OfferFruitType.Super;
                } else if (rand <= superProbability + bombProbability) {
                    offerFruitType = OfferFruitType.Bomb;
                } else {
                    offerFruitType = OfferFruitType.Line;
                }
                attempts++;
            } while (existing.Contains(offerFruitType) && attempts < 100);
            if (!existing.Contains(offerFruitType)) {
                existing.Add(offerFruitType);
            }
        }

        /// <summary>
        /// Id 2 gets one random type, and ids 3 and above get two distinct types. At id 3, rolls
        /// above 0.47 give Line. Any other id returns null.
        /// </summary>
        private static FruitsOffer getNormalFruitsOffer(int additionalMovesId) {
            FruitsOffer offer = null;
            if (additionalMovesId == 2) {
                offer = new FruitsOffer();
                appendToOffer(offer.offerFruitTypes, 0.1f, 0.4f, 0.5f);
            }
            else if (additionalMovesId == 3) {
                offer = new FruitsOffer();
                appendToOffer(offer.offerFruitTypes, 0.1f, 0.37f, 0.6f);
                appendToOffer(offer.offerFruitTypes, 0.1f, 0.37f, 0.6f);
            }
            else if (additionalMovesId > 3) {
                offer = new FruitsOffer();
                appendToOffer(offer.offerFruitTypes, 0.1f, 0.4f, 0.5f);
                appendToOffer(offer.offerFruitTypes, 0.1f, 0.4f, 0.5f);
            }
            return offer;
        }

        public static FruitsOffer getFruitsOffer(int additionalMovesId) {
            // Id 1 never gets a fruit offer.
            if (additionalMovesId == 1) {
                return null;
            }
            var normalOffer = getFruitsOfferForNewCustomer(additionalMovesId);
            if (normalOffer == null) {
                normalOffer = getNormalFruitsOffer(additionalMovesId);
            }
            return normalOffer;
        }
    }
}
