/*
 * Manages the player's storage barn: capacity by barn level, free space, stock listing, and
 * crystal-priced purchases, sales and capacity upgrades. Quantities and the barn level are read
 * live from Api.Instance.currentPlayer on every call, while product and capacity definitions come
 * from the rules that init caches, so init must run first. Read-only helpers compute shortfalls,
 * prices and space. The mutating methods check against those helpers before queuing a pending
 * backend action and logging an analytics event. The animal house code calls it for ingredient
 * counts and space checks.
 */
using System;
using System.Collections.Generic;
using Sources.Economics.Crystals;
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Builder.Entities;
using Sources.Platform.Analytics;

namespace Sources.Builder.Barn
{
    /// <summary>
    /// Lazily created singleton reached through Instance; rules stays null until init is called.
    /// </summary>
    public class BarnManager
    {
        private Rules rules;
        private static BarnManager instance;

        public static BarnManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BarnManager();
                }

                return instance;
            }
        }

        public BarnManager()
        {
        }

        public void init()
        {
            rules = RulesManager.Instance.rules;
        }

        public int getProductQuantity(int productId)
        {
            return Api.Instance.currentPlayer.builder.barn.getProductQuantity(productId);
        }

        /// <summary>
        /// Falls back to the configured initial capacity when the rules have no entry for the
        /// current level; otherwise that level's storage replaces it instead of adding to it.
        /// </summary>
        public int getBarnCapacity() // Current storage based on level
        {
            int barnCapacity = rules.config.initialBarnCapacity;
            int currentBarnLevel = Api.Instance.currentPlayer.builder.barn.level;
            BarnCapacityInfo barnCapacityInfo = rules.getBarnCapacityInfo(currentBarnLevel);
            if (barnCapacityInfo != null)
            {
                barnCapacity = barnCapacityInfo.storage;
            }

            return barnCapacity;
        }

        /// <summary>
        /// Returns null when the rules define no entry for the next level.
        /// </summary>
        public BarnCapacityInfo getBarnUpgradeInfo()
        {
            int nextBarnLevel = Api.Instance.currentPlayer.builder.barn.level + 1;
            BarnCapacityInfo nextBarnLevelInfo = rules.getBarnCapacityInfo(nextBarnLevel);
            return nextBarnLevelInfo;
        }

        /// <summary>
        /// Returns null when stock already covers requiredTotalQuantity; otherwise only the
        /// difference is priced. Example: need 5, have 2 gives a purchase of 3 units.
        /// </summary>
        public BarnProductPurchase getMissingPurchaseInfo(int productId, int requiredTotalQuantity)
        {
            int existingQuantity = getProductQuantity(productId);
            if (requiredTotalQuantity <= existingQuantity)
            {
                return null; // Not missing at all
            }

            int productsMissing = requiredTotalQuantity - existingQuantity;
            return getPurchaseInfo(productId, productsMissing);
        }

        /// <summary>
        /// The total price is the unit buyPrice times the quantity, e.g. 3 units at 4 crystals cost
        /// 12; returns null for a product id the rules do not define.
        /// </summary>
        public BarnProductPurchase getPurchaseInfo(int productId, int requiredToBuy)
        {
            BarnProduct productInfo = rules.getProductInfo(productId);
            if (productInfo == null)
            {
                return null;
            }

            int price = productInfo.buyPrice;
            return new BarnProductPurchase
            {
                productId = productId,
                quantity = requiredToBuy,
                price = requiredToBuy * price
            };
        }

        /// <summary>
        /// Returns the first short tool in the order of upgradeInfo.tools, so only one shortfall is
        /// reported at a time; null means every tool is covered.
        /// </summary>
        public BarnProductPurchase getUpgradeCapacityRequiredPurchase(BarnCapacityInfo upgradeInfo)
        {
            foreach (ProductQuantity productData in upgradeInfo.tools)
            {
                var requiredPurchase = getMissingPurchaseInfo(productData.productId, productData.quantity);
                if (requiredPurchase != null)
                {
                    return requiredPurchase;
                }
            }

            return null;
        }

        /// <summary>
        /// Rejects anything but the immediate next level, so levels cannot be skipped, and rejects
        /// the upgrade while any required tool is short. The tools list travels in the queued
        /// action; this method does not change barn stock itself.
        /// </summary>
        public bool upgradeBarn(BarnCapacityInfo upgradeInfo)
        {
            int currentBarnLevel = Api.Instance.currentPlayer.builder.barn.level;
            int nextBarnLevel = currentBarnLevel + 1;

            if (nextBarnLevel != upgradeInfo.level)
            {
                return false;
            }

            var requiredPurchase = getUpgradeCapacityRequiredPurchase(upgradeInfo);
            if (requiredPurchase != null)
            {
                return false;
            }

            var upgradeAction = new BuilderBarnIncreaseCapacity();
            upgradeAction.barnLevel = upgradeInfo.level;
            upgradeAction.tools = upgradeInfo.tools;

            ApiPendingActions.Instance.addAction(upgradeAction);
            AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.Barn_IncreaseCapacity,
                upgradeInfo.level);
            return true;
        }

        /// <summary>
        /// Only the crystal balance is checked, not barn space. The analytics event is skipped for
        /// an unknown product id, but the action is still queued and true returned.
        /// </summary>
        public bool buyBarnProduct(BarnProductPurchase productPurchase)
        {
            if (CrystalsManager.Instance.crystalsQuantity >= productPurchase.price)
            {
                var action = new BuilderBarnBuyProduct();
                action.productId = productPurchase.productId;
                action.crystals = productPurchase.price;
                action.quantity = productPurchase.quantity;
                
                ApiPendingActions.Instance.addAction(action);

                BarnProduct productInfo = rules.getProductInfo(productPurchase.productId);
                if (productInfo != null)
                {
                    AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.General_BuyMissingProduct,
                        productInfo.idName, productPurchase.quantity);
                }
                
                return true;
            }

            return false;
        }

        public int getBarnTotalProducts()
        {
            return Api.Instance.currentPlayer.builder.barn.getBarnTotalQuantity();
        }

        /// <summary>
        /// A plain difference of capacity and stored total, not clamped at 0.
        /// </summary>
        public int getBarnFreeSpace()
        {
            int totalSpace = getBarnCapacity();
            int barnTotalProducts = getBarnTotalProducts();
            return totalSpace - barnTotalProducts;
        }

        /// <summary>
        /// Example: capacity 50 with 49 stored allows 1 more (49 + 1 &lt;= 50) but not 2.
        /// </summary>
        public bool hasEnoughPlace(int amount)
        {
            int totalSpace = getBarnCapacity();
            int barnTotalProducts = getBarnTotalProducts();
            return (barnTotalProducts + amount) <= totalSpace;
        }

        /// <summary>
        /// Entries whose product id has no rules definition are dropped, and the rest are sorted by
        /// quantity, largest first.
        /// </summary>
        public List<BarnProductQuantity> getProductsInBarn()
        {
            var list = new List<BarnProductQuantity>();

            List<ProductQuantity> barnProducts = Api.Instance.currentPlayer.builder.barn.getAllProducts();
            foreach (ProductQuantity productQuantity in barnProducts)
            {
                BarnProduct productInfo = rules.getProductInfo(productQuantity.productId);
                if (productInfo != null)
                {
                    list.Add(new BarnProductQuantity {product = productInfo, quantity = productQuantity.quantity});
                }
            }

            // Subtracting a from b orders descending; List.Sort is unstable, so equal quantities
            // keep no guaranteed order.
            list.Sort(delegate(BarnProductQuantity a, BarnProductQuantity b) { return b.quantity - a.quantity; });

            return list;
        }

        public int getSellCrystalsReward(BarnProduct product, int sellingQuantity)
        {
            return product.sellPrice * sellingQuantity;
        }

        /// <summary>
        /// Sells only when stored stock covers the request; the reward is sellPrice times quantity,
        /// e.g. 3 units at 2 crystals pay 6.
        /// </summary>
        public bool sellProduct(BarnProduct product, int quantity)
        {
            int barnQuantity = getProductQuantity(product.id);
            if (quantity <= barnQuantity)
            {
                int crystalsQuantity = getSellCrystalsReward(product, quantity);

                var sellAction = new BuilderBarnSellProduct();
                sellAction.crystals = crystalsQuantity;
                sellAction.productId = product.id;
                sellAction.quantity = quantity;
                ApiPendingActions.Instance.addAction(sellAction);

                AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.Barn_Sell, product.idName, quantity);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for an empty list, and false at the first ingredient whose required
        /// quantity exceeds stock.
        /// </summary>
        public bool hasEnoughIngredients(List<ProductQuantity> ingredients)
        {
            foreach (ProductQuantity productQuantity in ingredients)
            {
                int inBarnQuantity = getProductQuantity(productQuantity.productId);
                int quantity = productQuantity.quantity;
                if (quantity > inBarnQuantity)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each entry holds only the shortfall, e.g. need 4 with 1 in stock gives 3; fully covered
        /// ingredients are omitted.
        /// </summary>
        public List<ProductQuantity> getMissingIngredients(List<ProductQuantity> ingregients)
        {
            var list = new List<ProductQuantity>();

            foreach (ProductQuantity productQuantity in ingregients)
            {
                int inBarnQuantity = getProductQuantity(productQuantity.productId);
                int quantity = productQuantity.quantity;
                if (quantity > inBarnQuantity)
                {
                    list.Add(new ProductQuantity
                    {
                        productId = productQuantity.productId,
                        quantity = quantity - inBarnQuantity
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// An entry is null when its product id has no rules definition, because getPurchaseInfo
        /// returns null then.
        /// </summary>
        public List<BarnProductPurchase> getPurchasesFromMissingIngredients(List<ProductQuantity> list)
        {
            var purchases = new List<BarnProductPurchase>();

            foreach (ProductQuantity pq in list)
            {
                purchases.Add(getPurchaseInfo(pq.productId, pq.quantity));
            }

            return purchases;
        }
    }
}
