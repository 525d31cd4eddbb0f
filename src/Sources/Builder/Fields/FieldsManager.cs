/*
 * Keeps a cached state for every crop field and derives from the rules whether each field is
 * unlocked, what grows on it and which visual growing phase it is in. init builds the minimum
 * level of each field, creates one cache entry per field index and then follows player updates and
 * farm level changes, notifying each field's signalOnChange whenever its state is recomputed. The
 * periodic update call re-evaluates only those fields whose scheduled nextChangeTime has passed.
 * Planting, collecting and paid speed-ups only validate locally, queue pending actions and log
 * analytics; the cached state changes when the resulting player update arrives.
 */
#region

using System;
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.FarmLevel;
using Sources.Builder.FarmLevel.PendingActions;
using Sources.Builder.Fields.PendingActions;
using Sources.Economics.Crystals;
using Sources.Platform.Analytics;
using Sources.World.Map.Config;
using UnityEngine;

#endregion

namespace Sources.Builder.Fields
{
    public class FieldsManager
    {
        #region Singleton

        private static FieldsManager instance;

        public static FieldsManager Instance
        {
            get
            {
                if (instance == null) instance = new FieldsManager();

                return instance;
            }
        }

        #endregion

        /// <summary>
        /// Added to phase boundaries so a scheduled refresh lands strictly after the boundary and
        /// really sees the new phase.
        /// </summary>
        const long TIME_BUFFER = 500;

        /// <summary>
        /// Indexed by fieldId, because init adds entries in order from 0 to totalFields - 1.
        /// </summary>
        readonly List<FieldStateCache> fieldsCache = new List<FieldStateCache>();

        /// <summary>
        /// Maps each field to the first farm level, in rules order, whose unlockFields lists it.
        /// </summary>
        readonly Dictionary<int, int /* level */> fieldsMinLevels =
            new Dictionary<int, int /* level */>();

        /// <summary>
        /// While set, every player update reads each field's start time 300000 earlier, so crops
        /// appear further along.
        /// </summary>
        bool speedUpAllFields = false;

        private Rules rules;

        public FieldsManager()
        {
        }

        public void init()
        {
            fieldsCache.Clear();
            rules = RulesManager.Instance.rules;

            buildFieldsMinLevel();

            //builder fields
            for (var fieldId = 0; fieldId < rules.config.totalFields; fieldId++)
            {
                var builderFieldState = new FieldStateCache();

                var fieldState = new FieldState();
                fieldState.fieldId = fieldId;
                fieldState.isUnlocked = isFieldUnlocked(fieldId);

                builderFieldState.state = fieldState;
                fieldsCache.Add(builderFieldState);
            }

            // Start times and products are filled in from the current player before listening for
            // further updates.
            onPlayerUpdated(Api.Instance.currentPlayer);
            Api.Instance.signalPlayerUpdated.AddListener(onPlayerUpdated);
            FarmLevel.FarmLevelManager.Instance.signalOnFarmLevelChanged.AddListener(onFarmLevelChange);
        }

        void onFarmLevelChange(int newFarmLevel)
        {
            var now = TimeUtilsMS.Now;
            // Only fields whose unlock state actually flips are refreshed and notified.
            for (int fieldId = 0; fieldId < rules.config.totalFields; fieldId++)
            {
                var isUnlocked = isFieldUnlocked(fieldId);
                var cache = fieldsCache[fieldId];
                if (cache.state.isUnlocked != isUnlocked)
                {
                    cache.state.isUnlocked = isUnlocked;
                    refreshAndNotify(now, cache);
                }
            }
        }

        bool isFieldUnlocked(int fieldId) {
            return FarmLevel.FarmLevelManager.Instance.farmLevel >= getFieldMinLevel(fieldId);
        }

        bool isFriendFieldUnlocked(int fieldId, PlayerShort friend) {
            return friend.builder.farmLevel >= getFieldMinLevel(fieldId);
        }

        /// <summary>
        /// A field that no level lists gets the default 0 from TryGetValue, so it counts as
        /// unlocked at any farm level of 0 or more.
        /// </summary>
        int getFieldMinLevel(int fieldId)
        {
            int level;
            fieldsMinLevels.TryGetValue(fieldId, out level);
            return level;
        }

        void buildFieldsMinLevel()
        {
            var allLevels = rules.farmLevels;

            // ContainsKey keeps the first level that mentions a field, so a later, higher level
            // listing the same field does not replace it.
            foreach (var level in allLevels)
                foreach (var fieldId in level.unlockFields)
                    if (!fieldsMinLevels.ContainsKey(fieldId))
                        fieldsMinLevels[fieldId] = level.level;
        }

        private void onPlayerUpdated(Player player)
        {
            var now = TimeUtilsMS.Now;

            var builderState = player.builder;

            for(var i = 0; i < fieldsCache.Count; i++)
            {
                var cache = fieldsCache[i];
                var state = cache.state;
                var fieldData = builderState.getField(state.fieldId);

                var fieldTime = fieldData.time;
                if (speedUpAllFields)
                {
                    fieldTime -= 300000;
                }

                // Recomputing and notifying happens only when the start time or the product
                // differs from the cache, so repeated identical updates do not make listeners
                // redraw.
                if (state.growingStartTime != fieldTime || state.product != fieldData.product)
                {
                    state.growingStartTime = fieldTime;
                    state.product = fieldData.product;
                    refreshAndNotify(now, cache);
                }
            }
        }

        /// <summary>
        /// Returns null for an id at or beyond totalFields.
        /// </summary>
        public FieldState getFieldState(int fieldId)
        {
            if (fieldId < fieldsCache.Count)
                return fieldsCache[fieldId].state;

            return null;
        }

        /// <summary>
        /// Builds a fresh state that is not cached, unlocked against the friend's own farm level;
        /// the computed next change time is thrown away, so update never refreshes it.
        /// </summary>
        public FieldState getFriendFieldState(int fieldId, PlayerShort friend)
        {
            var fieldData = friend.builder.getField(fieldId);
            var fieldState = new FieldState
            {
                fieldId = fieldId,
                isUnlocked = isFriendFieldUnlocked(fieldId, friend),
                growingStartTime = fieldData.time,
                product = fieldData.product,
            };

            long nextChangeTime = 0;
            refreshFieldState(TimeUtilsMS.Now, fieldState, out nextChangeTime);

            return fieldState;
        }

        /// <summary>
        /// Only crops (type 1) are considered. Every crop at or below the farm level is Available,
        /// and just the first crop in rules order above it is added as Locked, so later locked
        /// crops are left out.
        /// </summary>
        public List<BarnProductUnlockState> getAvaliableToGrowProducts()
        {
            var products = new List<BarnProductUnlockState>();
            var farmLevel = FarmLevel.FarmLevelManager.Instance.farmLevel;
            var wasLocked = false;

            var allProducts = rules.getAllProducts();
            foreach (var product in allProducts)
            {
                if (product.type != 1) continue;

                if (product.minLevel <= farmLevel)
                    products.Add(new BarnProductUnlockState
                    {
                        product = product,
                        state = BarnProductUnlockState.State.Available
                    });
                else if (!wasLocked)
                {
                    // add first locked item after all uplocked
                    wasLocked = true;
                    products.Add(new BarnProductUnlockState
                    {
                        product = product,
                        state = BarnProductUnlockState.State.Locked
                    });
                }
            }

            return products;
        }

        /// <summary>
        /// If the level unlocks any fields, a single field icon comes first, then one icon for each
        /// crop whose minLevel equals exactly this level.
        /// </summary>
        public List<FarmLevelUnlockedItem> getUnlockedOnLevel(int level)
        {
            var items = new List<FarmLevelUnlockedItem>();

            var levelInfo = rules.getFarmLevelInfo(level);
            if (levelInfo != null && levelInfo.unlockFields.Count > 0)
                items.Add(new FarmLevelUnlockedItem
                {
                    icon = MapConfig.Instance.builderConfig.fieldConfig.fieldIcon
                });

            var allProducts = rules.getAllProducts();
            foreach (var product in allProducts)
            {
                if (product.minLevel != level) continue;
                if (product.type != 1) continue;
                items.Add(new FarmLevelUnlockedItem
                {
                    icon = BarnProduct.getIcon(product.id)
                });
            }

            return items;
        }

        void refreshFieldState(long nowTime, FieldState state, out long nextChangeTime)
        {
            // Product 0 marks an empty field: no phase and nothing to schedule.
            if (state.product == 0)
            {
                state.growingStartTime = 0;
                state.growingPhase = FieldGrowingPhase.None;
                nextChangeTime = 0;
                return;
            }

            // Product -1 marks an unknown product, shown as Medium with no scheduled change.
            if (state.product == -1)
            {
                state.growingStartTime = 0;
                state.growingPhase = FieldGrowingPhase.Medium;
                nextChangeTime = 0;
                return;
            }

            // A product missing from the rules is rewritten to -1, so later refreshes take the
            // short path above.
            var productInfo = rules.getProductInfo(state.product);
            if (productInfo != null)
            {
                var remainingTime = getRemainingGrowingTime(nowTime, productInfo, state);
                state.growingPhase = getGrowingPhase(remainingTime, productInfo.productionTime);
                nextChangeTime = getNextPhaseUpdateTime(nowTime, remainingTime, productInfo.productionTime);
            }
            else
            {
                // we didnot know this product
                state.growingStartTime = 0;
                state.product = -1;
                state.growingPhase = FieldGrowingPhase.Medium;
                nextChangeTime = 0;
            }
        }

        /// <summary>
        /// Stores the next scheduled change on the cache entry, so update knows when to revisit
        /// this field.
        /// </summary>
        void refreshAndNotify(long nowTime, FieldStateCache fieldStateCache)
        {
            var state = fieldStateCache.state;
            long nextChangeTime = 0;
            refreshFieldState(nowTime, state, out nextChangeTime);
            fieldStateCache.nextChangeTime = nextChangeTime;
            state.signalOnChange.Invoke();
        }

        void notifyCollectedExperience(FieldState fieldState, BarnProduct collectedProduct, int experience)
        {
            var evt = new FieldEvent {collectedProduct = collectedProduct, experience = experience};
            fieldState.signalOnEvent.Invoke(evt);
        }

        /// <summary>
        /// The finish time is the start time plus the product's productionTime; for a start of 1000
        /// and a time of 600000 it is 601000.
        /// </summary>
        public long getFinishGrowingTime(BarnProduct productInfo, FieldState state)
        {
            var growingTime = productInfo.productionTime;
            var finishTime = state.growingStartTime + growingTime;
            return finishTime;
        }

        public long getRemainingGrowingTime(long nowTime, BarnProduct productInfo, FieldState state)
        {
            var finishTime = getFinishGrowingTime(productInfo, state);
            var remainingTime = finishTime - nowTime;

            // Never negative, so a crop finished long ago reports 0 remaining.
            if (remainingTime < 0)
                remainingTime = 0;

            return remainingTime;
        }

        /// <summary>
        /// Take a productionTime of 600000: 400000 remaining gives Tiny, 200000 gives Medium and 0
        /// gives Finished. Exactly 300000 still gives Tiny, because the test is strictly less than
        /// half.
        /// </summary>
        FieldGrowingPhase getGrowingPhase(long remainingTime, long totalGrowingTime)
        {
            if (remainingTime <= 0)
                return FieldGrowingPhase.Finished;

            if (remainingTime < totalGrowingTime / 2)
                return FieldGrowingPhase.Medium;

            return FieldGrowingPhase.Tiny;
        }

        /// <summary>
        /// Returns 0 for a finished crop, which means nothing is scheduled. Take a start of 0, a
        /// growing time of 600000 and now at 100000: the finish is 600000 and the middle is 300000,
        /// so the next update is 300500; after the middle it becomes 600500.
        /// </summary>
        long getNextPhaseUpdateTime(long nowTime, long remainingTime, long growingTime)
        {
            if (remainingTime == 0)
                return 0;

            var finishTime = nowTime + remainingTime;
            var startTime = finishTime - growingTime;
            var middleTime = startTime + growingTime / 2;

            if (nowTime < middleTime)
                return middleTime + TIME_BUFFER;

            return finishTime + TIME_BUFFER;
        }

        public FieldStartGrowResult startGrowing(int fieldId, BarnProduct product)
        {
            var state = getFieldState(fieldId);
            if (state == null)
            {
                Debug.LogException(new Exception("No FieldState for field " + fieldId));
                return FieldStartGrowResult.InternalError;
            }

            if (product.type != 1)
            {
                Debug.LogException(new Exception("You are trying to start growing not a crop " + product.id));
                return FieldStartGrowResult.InternalError;
            }

            // Checks run in a fixed order: a missing field and a non-crop are internal errors,
            // then crystals, then occupancy, so a full field with too few crystals reports
            // NotEnoughResources.
            var crystals = product.productionPrice;
            if (CrystalsManager.Instance.crystalsQuantity < crystals)
                return FieldStartGrowResult.NotEnoughResources;

            // Only an empty field (product 0) can be planted; an unknown product (-1) also counts
            // as occupied.
            if (state.product != 0)
                return FieldStartGrowResult.FieldIsOccupied;

            var action = new BuilderFieldStartGrowing();
            action.fieldId = fieldId;
            action.productId = product.id;
            action.crystals = crystals;

            ApiPendingActions.Instance.addAction(action);

            AnalyticsManager.Instance.logBuilderEvent(
                BuilderAnalyticsEvents.Field_StartGrowing,
                product.idName,
                0);

            return FieldStartGrowResult.Success;
        }

        /// <summary>
        /// Barn space matters only for a finished crop; fields in any other phase always report
        /// true.
        /// </summary>
        public bool isEnoughPlaceToCollect(int fieldId)
        {
            var state = getFieldState(fieldId);
            if (state.growingPhase == FieldGrowingPhase.Finished)
                return Barn.BarnManager.Instance.hasEnoughPlace(1);

            return true;
        }

        public void tutorialSpeedUpAllFields()
        {
            speedUpAllFields = true;
            onPlayerUpdated(Api.Instance.currentPlayer);
        }

        public void tutorialCancelAllFieldsSpeedUp()
        {
            speedUpAllFields = false;
            onPlayerUpdated(Api.Instance.currentPlayer);
        }

        public BarnProduct collectFromField(int fieldId)
        {
            var state = getFieldState(fieldId);
            if (state == null)
            {
                Debug.LogException(new Exception("No FieldState for field " + fieldId));
                return null;
            }

            // Only a Finished field can be collected; any other phase returns null without queuing
            // anything.
            if (state.growingPhase != FieldGrowingPhase.Finished)
                return null;

            if (!Barn.BarnManager.Instance.hasEnoughPlace(1))
            {
                Debug.LogException(new Exception("Not enough place in the barn"));
                return null;
            }

            var productInfo = rules.getProductInfo(state.product);
            if (productInfo == null)
            {
                Debug.LogException(new Exception("Unknown product on field " + state.product));
                return null;
            }

            var action = new BuilderFieldCollect();
            action.fieldId = fieldId;
            action.productId = productInfo.id;
            action.experience = productInfo.experience;

            ApiPendingActions.Instance.addAction(action);
            // Listeners get the collect event with its experience at once, before the server
            // confirms the pending action.
            notifyCollectedExperience(state, productInfo, action.experience);

            AnalyticsManager.Instance.logBuilderEvent(
                BuilderAnalyticsEvents.Field_Gather,
                productInfo.idName,
                0);

            return productInfo;
        }

        public BarnProduct speedUpField(int fieldId, int crystalsPrice)
        {
            var state = getFieldState(fieldId);
            if (state == null)
            {
                Debug.LogException(new Exception("No FieldState for field " + fieldId));
                return null;
            }

            // A finished crop is collected for free instead, and crystalsPrice is ignored.
            if (state.growingPhase == FieldGrowingPhase.Finished)
                return collectFromField(fieldId);

            var productInfo = rules.getProductInfo(state.product);
            if (productInfo == null)
            {
                Debug.LogException(new Exception("Unknown product on field " + state.product));
                return null;
            }

            // Unlike collectFromField, this path does not check the growing phase or barn space.
            // It queues the same collect action with the crystal price attached.
            var action = new BuilderFieldCollect();
            action.fieldId = fieldId;
            action.productId = productInfo.id;
            action.experience = productInfo.experience;
            action.crystals = crystalsPrice;

            ApiPendingActions.Instance.addAction(action);
            notifyCollectedExperience(state, productInfo, action.experience);

            AnalyticsManager.Instance.logBuilderEvent(
                BuilderAnalyticsEvents.Field_SpeedUpGrowing,
                productInfo.idName,
                crystalsPrice);

            return productInfo;
        }

        /// <summary>
        /// A nextChangeTime of 0 means nothing is scheduled, so empty, unknown and finished fields
        /// are skipped until their data changes.
        /// </summary>
        public void update(long currentTime)
        {
            foreach (var field in fieldsCache)
                if (field.nextChangeTime != 0 && field.nextChangeTime <= currentTime)
                    refreshAndNotify(currentTime, field);
        }

        /// <summary>
        /// Recomputes and notifies every field, whatever its schedule.
        /// </summary>
        public void forceUpdate(long currentTime)
        {
            foreach (var field in fieldsCache)
                refreshAndNotify(currentTime, field);
        }
    }
}
