/*
 * Coordinates a player's animal buildings by combining static building and product definitions
 * from the rules with the player's live building state, and turns requests into pending backend
 * actions plus analytics events. init must run first, because it caches the rules and the current
 * builder data and subscribes to player updates, and every later method reads those cached fields.
 * Each animal slot's state is derived on demand in getAnimalState from its stored start time and
 * the current clock. Starting, collecting and buying extensions all check that derived state
 * before anything is queued. Barn stock, free space and purchase pricing are delegated to
 * BarnManager.
 */
using System.Collections.Generic;
using Sources.Economics.Crystals;
using Sources.World.Tasks;
using Sources.Backend.PendingActions;
using Sources.Builder.AnimalHouse.PendingActions;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.FarmLevel;
using Sources.Platform.Analytics;

namespace Sources.Builder.AnimalHouse
{
    /// <summary>
    /// Lazily created singleton reached through Instance; the constructor is public, so any other
    /// instance would hold its own separate cached rules and player.
    /// </summary>
    public class AnimalHouseManager
    {
        private Rules rules;
        /// <summary>
        /// Builder section of the most recent player, replaced on every player update; it stays
        /// null until init runs, and the public methods dereference it.
        /// </summary>
        private PlayerBuilder activePlayer;
        /// <summary>
        /// Compared against idName in isBuildingUnlocked to give this one building a task-based
        /// unlock rule instead of the farm-level rule.
        /// </summary>
        private const string ID_COWSHED = "Cowshed";
        private static AnimalHouseManager instance;

        /// <summary>
        /// Fired after each player update so listeners can refresh from the new builder data.
        /// </summary>
        public readonly SignalVoid signalOnAnimalHouseUpdated = new SignalVoid();

        public static AnimalHouseManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AnimalHouseManager();
                }

                return instance;
            }
        }

        public AnimalHouseManager()
        {
        }

        /// <summary>
        /// Caches the rules reference as it is at call time, then calls onPlayerUpdated once
        /// directly so activePlayer is set immediately, and only then listens for later updates.
        /// </summary>
        public void init()
        {
            rules = RulesManager.Instance.rules;
            onPlayerUpdated(Api.Instance.currentPlayer);
            Api.Instance.signalPlayerUpdated.AddListener(onPlayerUpdated);
        }

        public AnimalHouseInfo getAnimalHouseInfo(int id)
        {
            return rules.getAnimalHouseInfo(id);
        }

        public BarnProduct getAnimalHouseProduct(AnimalHouseInfo animalHouseInfo)
        {
            return rules.getProductInfo(animalHouseInfo.productId);
        }

        public BarnProduct getAnimalHouseIngredientProduct(AnimalHouseInfo animalHouseInfo)
        {
            return rules.getProductInfo(animalHouseInfo.ingredientId);
        }

        /// <summary>
        /// Asks for exactly one ingredient unit, the amount startProducing requires; BarnManager
        /// returns null when at least one is stored, otherwise a purchase for the shortfall.
        /// </summary>
        public BarnProductPurchase getMissingIngredients(AnimalHouseInfo animalHouseInfo)
        {
            BarnProduct ingredientProduct = getAnimalHouseIngredientProduct(animalHouseInfo);
            return BarnManager.Instance.getMissingPurchaseInfo(ingredientProduct.id, 1);
        }

        /// <summary>
        /// The building info is not consulted; every collected product counts as one unit of barn
        /// space.
        /// </summary>
        public bool hasEnoughStorageInBarnForNewProduct(AnimalHouseInfo animalHouseInfo)
        {
            return BarnManager.Instance.hasEnoughPlace(1);
        }

        /// <summary>
        /// Only a Free slot with at least one ingredient unit in the barn can start; otherwise it
        /// returns false and queues nothing. The ingredient id is recorded in the queued action,
        /// and this method does not change the barn count itself.
        /// </summary>
        private bool startProducing(AnimalHouseInfo animalHouseInfo, PlayerAnimalHouse playerAnimalHouse, int animalId)
        {
            long nowTime = TimeUtilsMS.Now;

            var nextAnimalInfo = getAnimalState(animalHouseInfo, playerAnimalHouse, animalId, nowTime);
            if (nextAnimalInfo == null || nextAnimalInfo.state != AnimalHousePieceInfo.State.Free)
            {
                return false; // Already producing
            }

            BarnProduct ingredientProduct = getAnimalHouseIngredientProduct(animalHouseInfo);
            int ingredientQuantity = BarnManager.Instance.getProductQuantity(ingredientProduct.id);

            if (ingredientQuantity < 1) // Not enough ingredient in barn
            {
                return false;
            }

            var startProducingAction = new BuilderAnimalHouseStartProducing
            {
                animalHouseId = animalHouseInfo.id,
                animalId = animalId,
                ingredientId = ingredientProduct.id
            };

            // Queued for the backend; this method changes no local player state, so the slot's
            // derived state comes from whatever player data is later delivered.
            ApiPendingActions.Instance.addAction(startProducingAction);

            AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.AnimalHouse_StartProducing,
                animalHouseInfo.idName);

            return true;
        }

        /// <summary>
        /// Resolves the ids first; it silently does nothing when the house definition or the
        /// player's copy of it is missing, and the private overload's success flag is discarded.
        /// </summary>
        public void startProducing(int animalHouseId, int animalId)
        {
            AnimalHouseInfo animalHouseInfo = getAnimalHouseInfo(animalHouseId);
            PlayerAnimalHouse playerAnimalHouse = activePlayer.getAnimalHouse(animalHouseId);

            if (animalHouseInfo != null && playerAnimalHouse != null)
            {
                startProducing(animalHouseInfo, playerAnimalHouse, animalId);
            }
        }

        /// <summary>
        /// Unlocked slots are Free when their stored time is 0, otherwise FinishedProducing or
        /// Producing depending on whether the start time plus the production time after
        /// BarnProduct.timeModifier has passed nowTime. Example: start 10000, scaled time 5000 and
        /// now 14000 leave 1000 remaining, so the slot is Producing with end 15000; at now 15000
        /// the remaining time is 0 and it is FinishedProducing. Locked slots are ForSale with a
        /// price when purchasable, else null.
        /// </summary>
        private AnimalHousePieceInfo getAnimalState(AnimalHouseInfo animalHouseInfo,
            PlayerAnimalHouse playerAnimalHouse, int animalId, long nowTime)
        {
            if (animalHouseInfo.isAnimalUnlocked(playerAnimalHouse, animalId))
            {
                long animalTime = playerAnimalHouse.getAnimalTime(animalId);

                // A stored time of 0 marks a slot with no production running.
                if (animalTime == 0L) // Free
                {
                    var animalHousePieceInfo = new AnimalHousePieceInfo();
                    animalHousePieceInfo.state = AnimalHousePieceInfo.State.Free;
                    return animalHousePieceInfo;
                }

                long productionEndTime = animalTime + BarnProduct.timeModifier(animalHouseInfo.productionTime);
                long timeRemaining = productionEndTime - nowTime;

                if (timeRemaining <= 0L) // Product ready
                {
                    var animalHousePieceInfo = new AnimalHousePieceInfo();
                    animalHousePieceInfo.state = AnimalHousePieceInfo.State.FinishedProducing;
                    return animalHousePieceInfo;
                }
                else // Producing
                {
                    var animalHousePieceInfo = new AnimalHousePieceInfo();
                    animalHousePieceInfo.state = AnimalHousePieceInfo.State.Producing;
                    animalHousePieceInfo.productionEndTime = productionEndTime;
                    return animalHousePieceInfo;
                }
            }
            else // Locked
            {
                int animalPrice;
                if (animalHouseInfo.isAnimalCanBePurchased(playerAnimalHouse, animalId, out animalPrice)) // ForSale
                {
                    var animalHousePieceInfo = new AnimalHousePieceInfo();
                    animalHousePieceInfo.state = AnimalHousePieceInfo.State.ForSale;
                    animalHousePieceInfo.purchasePrice = animalPrice;
                    return animalHousePieceInfo;
                }
                else // Far locked
                {
                    // Null marks a slot that is neither unlocked nor purchasable; getAnimalStates
                    // stops listing at it.
                    return null;
                }
            }
        }

        /// <summary>
        /// Walks slots from 0 upwards and stops at the first null, so the list holds the unlocked
        /// slots followed by any purchasable ones. An unknown house or a missing player copy yields
        /// an empty list.
        /// </summary>
        public List<AnimalHousePieceInfo> getAnimalStates(int animalHouseId)
        {
            AnimalHouseInfo animalHouseInfo = getAnimalHouseInfo(animalHouseId);
            PlayerAnimalHouse playerAnimalHouse = activePlayer.getAnimalHouse(animalHouseId);
            var list = new List<AnimalHousePieceInfo>();

            if (animalHouseInfo != null && playerAnimalHouse != null)
            {
                int totalAnimals = animalHouseInfo.getTotalAnimals();
                // One timestamp for all slots, so every slot is judged against the same moment.
                long nowTime = TimeUtilsMS.Now;

                for (int animalId = 0; animalId < totalAnimals; animalId++)
                {
                    var infoItem = getAnimalState(animalHouseInfo, playerAnimalHouse, animalId, nowTime);
                    if (infoItem != null)
                    {
                        list.Add(infoItem);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// speedUpCrystals is the crystal amount spent to finish early; it is zeroed when the
        /// product is already finished, so nothing is charged. Barn space is checked only on the
        /// no-crystal path and the crystal balance only on the paid path. The queued action carries
        /// the product id and its experience.
        /// </summary>
        private bool collectProduct(AnimalHouseInfo animalHouseInfo, PlayerAnimalHouse playerAnimalHouse, int animalId,
            int speedUpCrystals)
        {
            long nowTime = TimeUtilsMS.Now;
            var animalState = getAnimalState(animalHouseInfo, playerAnimalHouse, animalId, nowTime);
            if (animalState == null)
            {
                return false;
            }
            if (animalState.state == AnimalHousePieceInfo.State.FinishedProducing)
            {
                speedUpCrystals = 0;
            }

            // Free and ForSale slots have nothing to collect.
            if ((animalState.state != AnimalHousePieceInfo.State.FinishedProducing &&
                 animalState.state != AnimalHousePieceInfo.State.Producing))
            {
                return false; // There is nothing to collect
            }

            if (animalState.state == AnimalHousePieceInfo.State.Producing && speedUpCrystals <= 0)
            {
                return false; // Unfinished products need crystals to collect
            }

            if (speedUpCrystals == 0 && !hasEnoughStorageInBarnForNewProduct(animalHouseInfo))
            {
                return false; // Not enough space in barn
            }

            if (speedUpCrystals > 0 && CrystalsManager.Instance.crystalsQuantity < speedUpCrystals)
            {
                return false; // Not enough crystals to spend
            }

            BarnProduct product = getAnimalHouseProduct(animalHouseInfo);
            var collectAction = new BuilderAnimalHouseCollect
            {
                animalHouseId = animalHouseInfo.id,
                animalId = animalId,
                crystals = speedUpCrystals,
                experience = product.experience,
                productId = product.id
            };

            ApiPendingActions.Instance.addAction(collectAction);

            // Paid collections are logged as speed-ups together with the crystal amount, free ones
            // as plain collections.
            if (speedUpCrystals > 0)
            {
                AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.AnimalHouse_SpeedUp,
                    animalHouseInfo.idName, speedUpCrystals);
            }
            else
            {
                AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.AnimalHouse_Collect,
                    animalHouseInfo.idName);
            }

            return true;
        }

        /// <summary>
        /// Returns false when the player has no copy of this house; otherwise it returns the
        /// private overload's result.
        /// </summary>
        public bool collectProduct(AnimalHouseInfo animalHouseInfo, int animalId, int speedUpCrystals)
        {
            PlayerAnimalHouse playerAnimalHouse = activePlayer.getAnimalHouse(animalHouseInfo.id);
            if (playerAnimalHouse != null)
            {
                return collectProduct(animalHouseInfo, playerAnimalHouse, animalId, speedUpCrystals);
            }

            return false;
        }

        /// <summary>
        /// Slots are numbered from 0, so the next slot index equals the count of available animals;
        /// e.g. 3 available animals means slots 0 to 2 are owned and slot 3 is priced. When that
        /// slot cannot be bought, the returned info's state and price are left unset.
        /// </summary>
        private AnimalHousePieceInfo getExtensionPrice(AnimalHouseInfo animalHouseInfo,
            PlayerAnimalHouse playerAnimalHouse)
        {
            int AvailableAnimals = animalHouseInfo.getAvailableAnimals(playerAnimalHouse);
            int extensionId = AvailableAnimals;

            var infoItem = new AnimalHousePieceInfo();

            int extensionPrice;
            if (animalHouseInfo.isAnimalCanBePurchased(playerAnimalHouse, extensionId, out extensionPrice))
            {
                infoItem.state = AnimalHousePieceInfo.State.ForSale;
                infoItem.purchasePrice = extensionPrice;
            }

            return infoItem;
        }

        /// <summary>
        /// A house the player does not have reports Locked instead of a price.
        /// </summary>
        public AnimalHousePieceInfo getExtensionPrice(AnimalHouseInfo animalHouseInfo)
        {
            PlayerAnimalHouse playerAnimalHouse = activePlayer.getAnimalHouse(animalHouseInfo.id);
            if (playerAnimalHouse != null)
            {
                return getExtensionPrice(animalHouseInfo, playerAnimalHouse);
            }

            return new AnimalHousePieceInfo {state = AnimalHousePieceInfo.State.Locked};
        }

        /// <summary>
        /// Queues the purchase only when the next slot is ForSale and the crystal balance covers
        /// its price; otherwise it does nothing and reports no result.
        /// </summary>
        public void buyExtension(AnimalHouseInfo animalHouseInfo)
        {
            PlayerAnimalHouse playerAnimalHouse = activePlayer.getAnimalHouse(animalHouseInfo.id);
            if (playerAnimalHouse != null)
            {
                var extensionInfo = getExtensionPrice(animalHouseInfo, playerAnimalHouse);
                if (extensionInfo.state == AnimalHousePieceInfo.State.ForSale &&
                    CrystalsManager.Instance.crystalsQuantity >= extensionInfo.purchasePrice)
                {
                    var buyAction = new BuilderAnimalHouseBuyExtension
                    {
                        animalHouseId = animalHouseInfo.id,
                        crystals = extensionInfo.purchasePrice
                    };

                    ApiPendingActions.Instance.addAction(buyAction);

                    AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.AnimalHouse_Extend,
                        animalHouseInfo.idName);
                }
            }
        }

        /// <summary>
        /// Inclusive: a product is unlocked at exactly its minLevel.
        /// </summary>
        public bool isProductUnlocked(BarnProduct product)
        {
            return FarmLevelManager.Instance.farmLevel >= product.minLevel;
        }

        /// <summary>
        /// The level comes from the ingredient product, not the produced one.
        /// </summary>
        public int getRequiredLevel(AnimalHouseInfo animalHouseInfo)
        {
            var ingredientProduct = getAnimalHouseIngredientProduct(animalHouseInfo);
            return ingredientProduct.minLevel;
        }

        /// <summary>
        /// The building matching ID_COWSHED unlocks through a task completion check; all others,
        /// including unknown ids, follow the farm level's builder unlock.
        /// </summary>
        public bool isBuildingUnlocked(int buildingId)
        {
            AnimalHouseInfo animalHouseInfo = getAnimalHouseInfo(buildingId);
            if (animalHouseInfo != null && animalHouseInfo.idName == ID_COWSHED)
            {
                return TaskManager.Instance.isTaskDone(114);
            }

            return FarmLevelManager.Instance.isBuilderUnlocked();
        }

        /// <summary>
        /// Replaces the cached builder data before firing the signal, so listeners read the new
        /// state.
        /// </summary>
        private void onPlayerUpdated(Player player)
        {
            activePlayer = player.builder;
            signalOnAnimalHouseUpdated.Invoke();
        }
    }
}
