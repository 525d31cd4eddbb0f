/*
 * Real-money purchases. buyProduct asks the server for a payment id, then buys through
 * PaymentProvider (the store) and answers a PaymentResult; the server credits the player, so
 * nothing is credited here. The shop lists (coins, coin packs, crystals) are built from
 * ProductId's ids, the price list gifts and the registered store products; the player's payment
 * history picks the offers and the sale checks.
 */
using System;
using System.Collections.Generic;
using Sources.Economics.Boosters;

namespace Sources.Economics.Transactions
{
    public class PaymentsManager : EconomyManager<PaymentsManager>
    {
        public class PaymentResult
        {
            public bool canceled;
            public bool canBeTroubleshooted;
            public bool canceledNetworkError;
            public string paymentId;
            public string transactionId;
            public INativeProduct storeProduct;
            public InAppProduct product;
            public PaymentParams paymentParams;
        }

        public enum CoinsPopUpVariant
        {
            NonPayer,
            Payer,
            BigPayer,
            FullList
        }

        private const string STORAGE_PLUS5_TUTORIAL = "payments.plus5MovesTutorial";
        private const string STORAGE_PLUS5_BOUGHT = "payments.plus5MovesBought";
        private const int SELECTED_COINS = 3;
        private const int SELECTED_PACKS = 2;

        public override void init()
        {
            base.init();
            ApiPayments.Instance.init();
        }

        public void buyProduct(InAppProduct product, PaymentParams paymentParams, Action<PaymentResult> callback)
        {
            if (product == null)
            {
                callback(new PaymentResult { canceled = true, paymentParams = paymentParams });
                return;
            }
            ApiPayments.Instance.getPaymentId(product, (ok, paymentId) =>
            {
                if (!ok || paymentId == null)
                {
                    callback(new PaymentResult { canceled = true, canceledNetworkError = true, product = product, paymentParams = paymentParams });
                    return;
                }
                PaymentProvider.Instance.buyProduct(product, paymentId.longId, result => callback(new PaymentResult
                {
                    canceled = !result.success,
                    canBeTroubleshooted = result.canBeTroubleshooted,
                    paymentId = paymentId.longId,
                    transactionId = result.transactionId,
                    storeProduct = result.storeProduct,
                    product = product,
                    paymentParams = paymentParams
                }));
            });
        }

        public void confirmProduct(PaymentResult result)
        {
            if (result.storeProduct != null && result.storeProduct.getUnderlyingProduct() != null)
                PaymentProvider.Instance.confirmPayment(result.storeProduct);
        }

        // Purchases the store finished while nobody waited for them (restored at start).
        public void setPendingCallback(Action<PaymentResult> callback)
        {
            PaymentProvider.Instance.setPendingCallback(product => callback(new PaymentResult
            {
                product = product,
                storeProduct = product.nativeProduct,
                transactionId = PaymentProvider.Instance.getTransactionId(product.nativeProduct),
                paymentParams = new PaymentParams(RefererCategory.RestoredPurchase)
            }));
        }

        public PaymentConfirmationInfo getConfirmationInfo(InAppProduct product)
        {
            return product == null ? null : getConfirmationInfo(product.id);
        }

        // What the purchase-result pop-up shows: the crystals or the coins of the gift; gifts of
        // neither (the piggy bank) are not confirmed.
        public PaymentConfirmationInfo getConfirmationInfo(string productId)
        {
            Purchase purchase = PricelistManager.Instance.pricelist.getPaymentPurchaseById(productId);
            if (purchase == null)
                return null;
            var info = new CoinsPurchase(purchase.gift.crystals > 0 ? CoinsPurchase.Type.Crystals : CoinsPurchase.Type.Coins)
            {
                quantity = Math.Max(purchase.gift.crystals, purchase.gift.coins)
            }.confirmationInfo;
            if (info.quantity <= 0)
                info.confirmationType = PaymentConfirmationInfo.ConfirmationType.NoConfirm;
            return info;
        }

        public bool hasMadeRealPayments()
        {
            return player.paymentHistory.Count > 0 || player.lastPaymentDate > 0;
        }

        // The highest of the last `count` payments (whole dollars), 0 without payments.
        public int getHighestCheck(int count)
        {
            List<int> history = player.paymentHistory;
            int highest = 0;
            for (int i = Math.Max(0, history.Count - count); i < history.Count; i++)
                highest = Math.Max(highest, history[i]);
            return highest;
        }

        private int getAverageCheck()
        {
            List<int> history = player.paymentHistory;
            if (history.Count == 0)
                return 0;
            int sum = 0;
            foreach (int check in history)
                sum += check;
            return sum / history.Count;
        }

        public CoinsPopUpVariant getPurchasesLevel()
        {
            int highest = getHighestCheck(int.MaxValue);
            if (highest <= 0)
                return CoinsPopUpVariant.NonPayer;
            return highest < 20 ? CoinsPopUpVariant.Payer : CoinsPopUpVariant.BigPayer;
        }

        // The sale nearest to the player's average payment (the cheapest one for a non-payer).
        public Purchase getAverageCheckPurchase(List<string> ids, Dictionary<string, ProductId.SalePurchaseInfo> infos)
        {
            int average = getAverageCheck();
            string best = null;
            foreach (string id in ids)
            {
                if (best == null || Math.Abs(infos[id].price - average) < Math.Abs(infos[best].price - average))
                    best = id;
            }
            return findPurchase(best);
        }

        // The cheapest sale above the player's highest payment, else the dearest one.
        public Purchase getHigherCheckPurchase(List<string> ids, Dictionary<string, ProductId.SalePurchaseInfo> infos)
        {
            int highest = getHighestCheck(int.MaxValue);
            string best = null, top = null;
            foreach (string id in ids)
            {
                int price = infos[id].price;
                if (top == null || price > infos[top].price)
                    top = id;
                if (price > highest && (best == null || price < infos[best].price))
                    best = id;
            }
            return findPurchase(best ?? top);
        }

        // The dearest weekend pack not above the player's average payment (the cheapest for a non-payer).
        public Purchase getWeekendSale()
        {
            int average = getAverageCheck();
            string best = ProductId.weekendSaleIds[0];
            foreach (string id in ProductId.weekendSaleIds)
            {
                if (ProductId.weekendInfoById(id).price <= Math.Max(average, 1))
                    best = id;
            }
            return findPurchase(best);
        }

        private static Purchase findPurchase(string id)
        {
            return id == null ? null : PricelistManager.Instance.pricelist.getPaymentPurchaseById(id);
        }

        public List<CoinsPurchase> getCoinsList(bool full)
        {
            return full ? createList(ProductId.InApps_Coins, CoinsPurchase.Type.Coins) : getSelectedCoinsList();
        }

        // Three offers around the player's payments: the small ones for non-payers, the big ones for big payers.
        public List<CoinsPurchase> getSelectedCoinsList()
        {
            return select(getCoinsList(true), SELECTED_COINS);
        }

        public List<CoinsPurchase> getCoinsPacksList()
        {
            return createList(ProductId.InApps_CoinsPacks, CoinsPurchase.Type.CoinsPack);
        }

        public List<CoinsPurchase> getSelectedCoinsPacksList()
        {
            return select(getCoinsPacksList(), SELECTED_PACKS);
        }

        public List<CoinsPurchase> getCrystalsList()
        {
            return createList(ProductId.InApps_Crystals, CoinsPurchase.Type.Crystals);
        }

        private List<CoinsPurchase> select(List<CoinsPurchase> list, int count)
        {
            int level = (int)getPurchasesLevel();
            int start = Math.Max(0, Math.Min(list.Count - count, (list.Count - count) * level / 2));
            return list.GetRange(start, Math.Min(count, list.Count));
        }

        // Only products both registered in the store and priced in the price list; the last is the best value.
        private static List<CoinsPurchase> createList(List<string> ids, CoinsPurchase.Type type)
        {
            var result = new List<CoinsPurchase>();
            foreach (string id in ids)
            {
                InAppProduct product = ProductId.getInAppProduct(id);
                Purchase purchase = PricelistManager.Instance.pricelist.getPaymentPurchaseById(id);
                if (product == null || purchase == null)
                    continue;
                result.Add(new CoinsPurchase(type)
                {
                    product = product,
                    quantity = type == CoinsPurchase.Type.Crystals ? purchase.gift.crystals : purchase.gift.coins,
                    boosters = new Dictionary<Booster, int>(purchase.gift.boosters),
                    ulives = (int)(purchase.gift.unlimitedLivesTime / 1000),
                    name = ProductId.coinsPackNameById(id),
                    iconId = ProductId.coinsPackIconIdById(id)
                });
            }
            if (result.Count > 1)
            {
                result[result.Count / 2].offer = CoinsPurchase.Offer.MostPopular;
                result[result.Count - 1].offer = CoinsPurchase.Offer.BestOffer;
            }
            return result;
        }

        // Rewarded videos are offered to players who do not pay.
        public bool isLiteRewardedVideoAvailableForPlayer()
        {
            return player.allowRewardedVideo && !hasMadeRealPayments();
        }

        public bool canShowRewardedVideoInTasksPopUp()
        {
            return !hasMadeRealPayments();
        }

        // The free "+5 moves" lesson is shown once up to GameStory.MAX_LEVEL_FOR_PLUS5MOVES_TUTORIAL, and never to a player who already bought moves.
        public bool canShowPlus5MovesTutorial()
        {
            return LevelManager.Instance.playerNextLevel <= GameStory.MAX_LEVEL_FOR_PLUS5MOVES_TUTORIAL && !KeyValue.readBool(STORAGE_PLUS5_TUTORIAL) && !KeyValue.readBool(STORAGE_PLUS5_BOUGHT);
        }

        public void savePlayerPlus5MovesTutorial()
        {
            KeyValue.writeBool(STORAGE_PLUS5_TUTORIAL, true);
        }

        public void savePlayerBoughtPlus5Moves()
        {
            KeyValue.writeBool(STORAGE_PLUS5_BOUGHT, true);
        }
    }
}
