/*
 * Builds new farm orders for empty order slots. generateNewOrders scans ten slots and pairs each
 * missing order with a shuffled free hero and slot. For each, generateNewOrder may try a
 * barn-extension order asking for one or two products in amounts above the barn's free space;
 * otherwise it builds a normal order from random unlocked products, scaling the quantity to fit
 * the level's crystal range. Prices and experience come from each product's base values raised by
 * a random profit. Tutorial orders and rewards are built separately.
 */
using System.Collections.Generic;
using Sources.Builder.Entities;
using Sources.Builder.Barn;
using Sources.Builder.FarmLevel;
using UnityEngine;

namespace Sources.Builder.Orders {

    public class OrdersGenerator {
        readonly Rules rules; // сслыка на правила, закешированная при создании генератора
        readonly HashSet<int> availableProductsList = new HashSet<int>(); // список всех доступных ID продуктов на заказы

        public OrdersGenerator() {
            this.rules = RulesManager.Instance.rules; // кешируем ссылку на правила
            fillAvailableProductList();
        }

        void fillAvailableProductList() {
            // правила, закешированные  в генераторе.
            foreach (int productId in this.rules.ordersProducts) {
                // Duplicate ids in the rules collapse into one entry; the set is filled only once,
                // in the constructor.
                this.availableProductsList.Add(productId);
            }
        }

        /// <summary>
        /// The rule is looked up by the current farm level on each call, so it follows level-ups.
        /// </summary>
        OrdersLevelRule getOrdersRule() {
            int farmLevel = FarmLevelManager.Instance.farmLevel;
            return this.rules.getOrderLevelRule(farmLevel);
        }

        float getProfit(OrdersLevelRule.IntPair range) {
            // The random value is read as a percentage: 25 gives a profit of 0.25, which
            // getProductPrice turns into a factor of 1.25.
            int range1000 = range.getRandomInRange();
            return (range1000 / 100f);
        }

        int getProductPrice(BarnProduct product, int quantity, float profit) {
            // Example: 3 units at sell price 10 with profit 0.2 give 30 * 1.2 = 36 crystals.
            return Mathf.RoundToInt((quantity * product.sellPrice) * (1f + profit));
        }

        /// <summary>
        /// Each product is rounded separately before summing, matching the crystals that
        /// createAndFillOrder totals for the same list.
        /// </summary>
        int getProductsPrice(List<BarnProduct> products, int eachQuantity, float profit) {
            int crystals = 0;
            foreach (BarnProduct product in products) {
                crystals += getProductPrice(product, eachQuantity, profit);
            }
            return crystals;
        }

        int getProductExperience(BarnProduct product, int quantity, float profit) {
            return (Mathf.RoundToInt(quantity * product.experience * (1f + profit)));
        }

        bool isPriceMatchesRule(int price, OrdersLevelRule ordersRule) {
            // Both bounds are inclusive.
            if (price >= ordersRule.crystalsPerOrder.min && price <= ordersRule.crystalsPerOrder.max) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Every product gets the same quantity and profit; heroId and orderId are left for the
        /// caller to set.
        /// </summary>
        OneOrder createAndFillOrder(List<BarnProduct> products, int eachQuantity, float profit) {
            int orderCrystalsSum = 0;
            int orderExperienceSum = 0;

            // заполнение
            URandom.shuffleArray(products); // перемешиваем список продуктов заказа для рандома
            List<ProductQuantity> orderProducts = new List<ProductQuantity>(); // список продуктов под заказ

            foreach (BarnProduct pr in products) {
                orderProducts.Add(new ProductQuantity { productId = pr.id, quantity = eachQuantity });
                // Experience and crystals are rounded per product and then summed.
                orderExperienceSum += getProductExperience(pr, eachQuantity, profit);
                orderCrystalsSum += getProductPrice(pr, eachQuantity, profit);
            }

            // собрали заказ
            return new OneOrder() {
                products = orderProducts,
                experience = orderExperienceSum,
                crystals = orderCrystalsSum,
            };
        }

        OneOrder generateIncreaseBarnOrder(OrdersLevelRule ordersRule, List<BarnProduct> availableProducts) {
            int barnFreeSpace = BarnManager.Instance.getBarnFreeSpace();

            // The order must cover the free space plus two, but never less than 10 units: 5 free
            // gives 10, 20 free gives 22. If that exceeds maxExtendBarnCount, no extension order
            // is made.
            int addQuantity = barnFreeSpace + 2;
            if (addQuantity < 10) {
                addQuantity = 10;
            }
            if (addQuantity > ordersRule.maxExtendBarnCount) {
                return null;
            }

            float profit = getProfit(ordersRule.extendBarnProfit);

            var productsForOrder = new List<BarnProduct>();
            // Only the first four products of the available list are tried, in the order the rules
            // return them.
            int needProductLength = availableProducts.Count;
            if (needProductLength > 4) {
                needProductLength = 4;
            }

            // выбираем варианты подходящих товаров, на которые хватаем мы и которые укладываются в диапазон цены для расширения
            for (int i = 0; i < needProductLength; i++) {
                var prod = availableProducts[i];
                var productQuantity = BarnManager.Instance.getProductQuantity(prod.id);
                // A candidate is asked for its held amount plus addQuantity; that total must not
                // exceed maxExtendBarnCount, and its price must fall inside crystalsPerOrder.
                int quantity = addQuantity + productQuantity;

                if (quantity <= ordersRule.maxExtendBarnCount) {
                    int price = getProductPrice(prod, quantity, profit);
                    if (isPriceMatchesRule(price, ordersRule)) {
                        productsForOrder.Add(prod);
                    }
                }
            }

            if (productsForOrder.Count == 0) {
                return null;
            }

            // мы тут делаем рандом 50 на 50, если 2 товара подходят под заказ
            URandom.shuffleArray(productsForOrder);

            // After the shuffle the first candidate becomes the main product; its required count
            // again includes the amount already held.
            var firstProduct = productsForOrder[0];
            int firstProductQuantity = BarnManager.Instance.getProductQuantity(firstProduct.id);
            int firstExtQuantity = addQuantity + firstProductQuantity;
            BarnProduct secondProduct = null;

            for (int i = 1; i < productsForOrder.Count; i++) {
                // Splitting the amount between two products rounds up: 15 becomes 8 each.
                int extQuantity = (firstExtQuantity + 1) / 2; // оказалось, что если мы даем 2 предмета - они ОЧЕНЬ длительно расширяются
                var testProduct = productsForOrder[i];
                int pricer0 = getProductPrice(testProduct, extQuantity, profit) + getProductPrice(firstProduct, extQuantity, profit);
                if (isPriceMatchesRule(pricer0, ordersRule)) {
                    var pr0q = BarnManager.Instance.getProductQuantity(testProduct.id);
                    // Sums how far each product's split amount exceeds what is held, and this must
                    // still reach addQuantity. Example: addQuantity 10, the first product holds 5,
                    // so the total is 15 and the split is 8; a second product holding 0 gives 8 +
                    // 3 = 11, which is accepted.
                    int pricer0delta = extQuantity - pr0q + (extQuantity - firstProductQuantity);
                    if (pricer0delta >= addQuantity) {
                        // этот товар тоже подходит.
                        secondProduct = testProduct;
                        break;
                    }
                }
            }

            // дальше все просто
            if (secondProduct != null) {
                if (UnityEngine.Random.value >= 0.5f) {
                    secondProduct = null; // 50% шанса выбрать 1 товар напополнение, даже если возможен забор двух
                }
            }
            if (secondProduct != null) {
                int extQuantity = (firstExtQuantity + 1) / 2; // оказалось, что если мы даем 2 предмета - они ОЧЕНЬ длительно расширяются
                return createAndFillOrder(new List<BarnProduct> { firstProduct, secondProduct }, extQuantity, profit);
            } else {
                return createAndFillOrder(new List<BarnProduct> { firstProduct }, firstExtQuantity, profit);
            }
        }

        OneOrder generateNewNormalOrder(OrdersLevelRule ordersRule, List<BarnProduct> availableProducts, List<BarnProduct> missingProducts) {
            // Normal orders take their profit from normalProfit rather than extendBarnProfit.
            float profit = getProfit(ordersRule.normalProfit);

            int itemsCount = ordersRule.maxItems; // ограничиваем рандом по максимальному числу товаров

            var arrayIds = new List<int>(); // список ID собранных продуктов, чтобы не повторяться
            var orderList = new List<BarnProduct>(); // список собранных в рандоме товаров для заказа
            int itemsQuantity = 1; // количество копий товара, которое требуется

            // A product with zero stock is added first without a price check.
            if (missingProducts.Count > 0) {
                // правило - если у нас не хватает какого-то из доступных товаров, то мы его запрашиваем в заказ.
                var missing = URandom.getArrayRandomElement(missingProducts);
                orderList.Add(missing);
                arrayIds.Add(missing.id);
            }

            // Each pass uses up one of maxItems attempts, counting from after the missing product,
            // including passes lost to a duplicate, the random skip or a price overflow, so orders
            // can hold fewer than maxItems products.
            for (int i = orderList.Count; i < itemsCount; i++) {  // индекс итератора i не используем как параметр - берем напрямую
                var pr = URandom.getArrayRandomElement(availableProducts);

                if (arrayIds.Contains(pr.id)) {
                    // исключаем повторы товаров для заказа
                    continue;
                }

                if (orderList.Count > 0) { // если у нас уже есть заказ
                    // After the first product, each further pick is skipped when Random.value
                    // exceeds 0.8, about one time in five.
                    if (UnityEngine.Random.value > 0.8f) {
                        // и рандом не выпал - пропускаем товар
                        continue;
                    }
                }

                // сразу проверяем сумму. если она получилась - добавляем товар в массив.
                // если мы уже превысили маскимальный рандом цены - удаляем товар из сборки и готово.
                orderList.Add(pr);
                arrayIds.Add(pr.id);

                int pricer = getProductsPrice(orderList, itemsQuantity, profit);
                // This check prices one unit per product, before the quantity is scaled below.
                if (pricer > ordersRule.crystalsPerOrder.max) {
                    orderList.RemoveAt(orderList.Count - 1);
                    arrayIds.RemoveAt(arrayIds.Count - 1);
                    continue;
                }
            }

            // если у нас не набралось НИ ОДНОГО товара в заказ - создаем заказ со ссылкой на NULL - заказ не будет сгенерирован.
            if (orderList.Count == 0) {
                return null;
            }

            // проверка количества за 1 единицу товара
            // стартуем с количества в 1 единицу товара на товар
            // проверяем во сколько нам обойдется заказ для нижнего порога цены:
            // если проходит - увеличиваем цену и начинаем перебирать возможное количество на товар
            // пока рандом не достигнет нужных цифр
            int crystals = getProductsPrice(orderList, itemsQuantity, profit);

            // проверяем увеличение количества от 2 до 5 раз
            for (int checkMultiply = 2; checkMultiply <= 5; checkMultiply++) {
                // The quantity becomes the largest value from 2 to 5 whose total stays within the
                // maximum, stopping at the first that exceeds it. For example, roughly 30 crystals
                // per unit with a maximum of 100 stops at 3 (90), since 4 would cost about 120.
                int price = getProductsPrice(orderList, checkMultiply, profit);
                if (price > ordersRule.crystalsPerOrder.max) {
                    break;
                }
                // ok
                crystals = price;
                itemsQuantity = checkMultiply;
            }

            // итого - получился заказ - требуем его заполнить.
            if (crystals >= ordersRule.crystalsPerOrder.min) {
                var order = createAndFillOrder(orderList, itemsQuantity, profit);
                return order;
            } else {
                return null; // отказ
            }
        }

        OneOrder generateNewOrder(OrdersLevelRule ordersRule, int heroId, int slotId, List<BarnProduct> availableProducts, List<BarnProduct> missingProducts) {
            OneOrder order = null;

            float extendBarnProb = ordersRule.extendBarnProbability;
            // With probability extendBarnProbability a barn-extension order is tried first; if it
            // returns null, a normal order is generated instead.
            if (extendBarnProb > 0) {
                if (UnityEngine.Random.value < extendBarnProb) {
                    order = generateIncreaseBarnOrder(ordersRule, availableProducts);
                }
            }

            if (order == null) {
                order = generateNewNormalOrder(ordersRule, availableProducts, missingProducts);
            }
            if (order != null) {
                // The slot index doubles as the order id.
                order.heroId = heroId;
                order.orderId = slotId;
            }
            return order;
        }

        List<int> getFreeHeroes(List<int> usedHeroes) {
            var list = new List<int>();
            // Hero ids run from 0 to 9. Each filled slot removes at most one id, so at least as
            // many heroes remain as there are free slots.
            for (int i = 0; i < 10; i++) {
                if (!usedHeroes.Contains(i)) {
                    list.Add(i);
                }
            }
            return list;
        }

        List<BarnProduct> getAvailableProductsForOrders() {
            var list = new List<BarnProduct>();
            int farmLevel = FarmLevelManager.Instance.farmLevel;
            // The result keeps the rules' product order, which generateIncreaseBarnOrder depends
            // on when it tries the first four.
            foreach (var product in this.rules.getAllProducts()) {
                if (farmLevel >= product.minLevel) {
                    if (availableProductsList.Contains(product.id)) {
                        list.Add(product);
                    }
                }
            }
            return list;
        }

        List<BarnProduct> getAvailableProductsForTutorialOrders() {
            var list = new List<BarnProduct>();

            foreach (var product in this.rules.getAllProducts()) {
                // Only the first product with type 1 is taken, so the list holds at most one
                // product.
                if (product.type == 1) {
                    list.Add(product);
                    break;
                }
            }

            return list;
        }

        List<BarnProduct> getMissingProducts(List<BarnProduct> availableProducts) {
            var list = new List<BarnProduct>();
            foreach (var product in availableProducts) {
                int quantity = BarnManager.Instance.getProductQuantity(product.id);
                // Only products with none in the barn count as missing.
                if (quantity == 0) {
                    list.Add(product);
                }
            }
            return list;
        }

        public PlayerOrderReward createRewardForOrder(OneOrder order) {
            var orderRule = getOrdersRule();
            int productrewardId = 0;
            float materialProb = orderRule.materialsProbability;
            // With probability materialsProbability the reward also carries a random product from
            // rules.ordersRewards; otherwise productId stays 0. Crystals and experience are copied
            // from the order.
            if (Random.value <= materialProb) {
                productrewardId = URandom.getArrayRandomElement(rules.ordersRewards);
            }
            var newReward = new PlayerOrderReward() {
                crystals = order.crystals,
                experience = order.experience,
                productId = productrewardId
            };
            return newReward;
        }

        public List<OneOrder> generateNewOrders(PlayerBuilder activePlayer) {
            var result = new List<OneOrder>();
            var freeOrderSlots = new List<int>();
            var usedHeroes = new List<int>();

            int okOrders = 0;
            // Slots 0 to 9 are scanned: empty ones are collected as free, and filled ones are
            // counted with their hero ids marked as used.
            for (int test = 0; test < 10; ++test) {
                var order = activePlayer.getOrder(test);
                if (order == null) {
                    freeOrderSlots.Add(test);
                } else {
                    okOrders += 1;
                    usedHeroes.Add(order.heroId);
                }
            }

            OrdersLevelRule ordersRule = getOrdersRule();

            if (ordersRule != null) {
                int maxOrders = ordersRule.maxOrders;
                if (maxOrders > 10) {
                    maxOrders = 10;
                }

                // Example: maxOrders 6 with 4 filled slots asks for 2 new orders. An order that
                // fails to generate leaves its slot free, so the result can be shorter than
                // needAdd.
                if (okOrders < maxOrders) {
                    int needAdd = maxOrders - okOrders;

                    // нужно выбрать героя из доступных для данного типа заказов
                    var availableHeroes = getFreeHeroes(usedHeroes);
                    URandom.shuffleArray(availableHeroes);
                    URandom.shuffleArray(freeOrderSlots);

                    var availableProducts = getAvailableProductsForOrders();
                    var missingProducts = getMissingProducts(availableProducts);

                    for (int i = 0; i < needAdd; i++) {
                        // Shuffled heroes and slots are paired by index. Since maxOrders is capped
                        // at 10, needAdd never exceeds the number of free slots.
                        var order = generateNewOrder(ordersRule, availableHeroes[i], freeOrderSlots[i], availableProducts, missingProducts);
                        if (order != null) {
                            result.Add(order);
                        }
                    }
                }
            }

            return result;
        }

        public List<OneOrder> generateTutorialOrders(PlayerBuilder activePlayer) {
            var result = new List<OneOrder>();

            // The tutorial order always uses slot 2 with hero 2; if that slot is filled, an empty
            // list is returned.
            var order = activePlayer.getOrder(2);
            if (order != null) {
                return result; // order already exists, fail tutorial
            }

            var availableProducts = getAvailableProductsForTutorialOrders();
            // Asks for two units at profit 5, so crystals and experience are six times the base
            // values.
            var tutorialOrder = createAndFillOrder(availableProducts, 2, 5f);
            tutorialOrder.heroId = 2;
            tutorialOrder.orderId = 2;
            result.Add(tutorialOrder);

            return result;
        }
    }
}
