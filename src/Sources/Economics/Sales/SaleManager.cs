/*
 * The sales. The five sale definitions are registered in priority order; at most one sale runs at
 * a time. When none runs, the first whose product exists, whose same-sale pause has passed and
 * whose own start condition holds (and whose sticker level GameStory names is reached) is started
 * until its fixed end or for its duration; its pop-up waits for its GameStory pop-up level. The
 * running sale, each sale's last end and last pop-up time are kept on this device. saleFinished
 * tells that the running sale ended.
 */
using System;
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Sales.Info;
using Sources.Economics.Transactions;

namespace Sources.Economics.Sales
{
    public class SaleManager : EconomyManager<SaleManager>
    {
        private static readonly long PAUSE_AFTER_PURCHASE = TimeUtilsMS.hoursToMs(24);
        private static readonly long PAUSE_AFTER_SALE = TimeUtilsMS.hoursToMs(24);
        private const string STORAGE_ACTIVE_ID = "sale.active.id";
        private const string STORAGE_ACTIVE_END = "sale.active.end";
        private const string STORAGE_LAST_END = "sale.lastEnd";
        private const string STORAGE_POPUP = "sale.popUp.";

        // The next levels from which a sale shows its sticker (the map icon: the sale runs) and its own pop-up.
        private static readonly Dictionary<string, int[]> STICKER_AND_POPUP_LEVELS = new Dictionary<string, int[]>
        {
            { StarterPackInfo.SaleId, new[] { GameStory.StarterPack_Sticker_MinNextLevel, GameStory.StarterPack_PopUp_MinNextLevel } },
            { WeekendSaleInfo.SaleId, new[] { GameStory.WeekendSale_Sticker_MinNextLevel, GameStory.WeekendSale_PopUp_MinNextLevel } }
        };

        public readonly SignalVoid saleFinished = new SignalVoid();

        private List<ISaleInfo> _sales = new List<ISaleInfo>();
        private Sale _active;

        public override void init()
        {
            _sales = new List<ISaleInfo>
            {
                new HalloweenSaleInfo(),
                new WeekendSaleInfo(),
                new StarterPackInfo(),
                new Discount90SaleInfo(),
                new AutomaticPlannedSaleInfo()
            };
            string id = KeyValue.readString(STORAGE_ACTIVE_ID);
            ISaleInfo info = _sales.Find(s => s.getSaleId() == id);
            _active = info == null ? null : new Sale { info = info, endTime = KeyValue.readLong(STORAGE_ACTIVE_END) };
            base.init();
        }

        public Sale getActiveSale()
        {
            tick();
            if (_active == null)
                tryStartSale();
            return _active;
        }

        public bool isSaleActive(string saleId)
        {
            Sale sale = getActiveSale();
            return sale != null && sale.info.getSaleId() == saleId;
        }

        private void tryStartSale()
        {
            long now = TimeUtilsMS.Now;
            foreach (ISaleInfo info in _sales)
            {
                long lastEnd = timeOfTheLastSaleEnd(info.getSaleId());
                if (info.getProduct() == null || !levelReached(info, 0) || (lastEnd != 0 && now - lastEnd < info.getSameSaleInterval()) || !info.getStartCondition())
                    continue;
                long end = info.getFixedEndTime() > 0 ? info.getFixedEndTime() : now + info.getDuration();
                if (end <= now)
                    continue;
                _active = new Sale { info = info, endTime = end };
                KeyValue.writeString(STORAGE_ACTIVE_ID, info.getSaleId());
                KeyValue.writeLong(STORAGE_ACTIVE_END, end);
                KeyValue.writeLong(STORAGE_POPUP + info.getSaleId(), 0);
                return;
            }
        }

        protected override void tick()
        {
            if (_active == null || TimeUtilsMS.Now < _active.endTime)
                return;
            KeyValue.writeLong(STORAGE_LAST_END + "." + _active.info.getSaleId(), _active.endTime);
            KeyValue.writeLong(STORAGE_LAST_END, _active.endTime);
            KeyValue.writeString(STORAGE_ACTIVE_ID, string.Empty);
            _active = null;
            saleFinished.Invoke();
        }

        public bool isTimeToShowPopUp(Sale sale)
        {
            return levelReached(sale.info, 1) && TimeUtilsMS.Now - KeyValue.readLong(STORAGE_POPUP + sale.info.getSaleId()) >= sale.info.getPopUpInterval();
        }

        private static bool levelReached(ISaleInfo info, int stickerOrPopUp)
        {
            return !STICKER_AND_POPUP_LEVELS.TryGetValue(info.getSaleId(), out int[] levels) || LevelManager.Instance.playerNextLevel >= levels[stickerOrPopUp];
        }

        public void commitSaleInfoLastPopUp(Sale sale)
        {
            KeyValue.writeLong(STORAGE_POPUP + sale.info.getSaleId(), TimeUtilsMS.Now);
        }

        // Since the last real-money payment (since ever for a player who never paid).
        public long sinceLastPurchaseMs()
        {
            return TimeUtilsMS.Now - player.lastPaymentDate;
        }

        public bool lastPurchaseTimeIsAppropriate()
        {
            return sinceLastPurchaseMs() >= PAUSE_AFTER_PURCHASE;
        }

        public bool lastSaleTimeIsAppropriate()
        {
            return TimeUtilsMS.Now - KeyValue.readLong(STORAGE_LAST_END) >= PAUSE_AFTER_SALE;
        }

        public bool levelIsAppropriate()
        {
            return LevelManager.Instance.playerNextLevel >= GameStory.ALLOW_SALE_NEXT_LEVEL;
        }

        // 0 when that sale never ended.
        public long timeOfTheLastSaleEnd(string saleId)
        {
            return KeyValue.readLong(STORAGE_LAST_END + "." + saleId);
        }

        public long millisecondsToHours(long ms)
        {
            return ms / TimeUtilsMS.hoursToMs(1);
        }

        public static string formatDiscount(int discount)
        {
            return "-" + discount + "%";
        }

        // How much more the weekend pack gives than the regular coins of the same (or the next lower)
        // price: 160 coins for 10 against 110 coins for 10 saves 0.45.
        public static decimal getWeekendPurchaseSave(InAppProduct product)
        {
            PurchasesFromBackend pricelist = PricelistManager.Instance.pricelist;
            Purchase sale = product == null ? null : pricelist.getPaymentPurchaseById(product.id);
            if (sale == null || sale.price <= 0)
                return 0;
            Purchase regular = null;
            foreach (string id in ProductId.InApps_Coins)
            {
                Purchase p = pricelist.getPaymentPurchaseById(id);
                if (p != null && p.price <= sale.price && (regular == null || p.price > regular.price))
                    regular = p;
            }
            if (regular == null || regular.gift.coins <= 0)
                return 0;
            decimal worth = (decimal)sale.gift.coins * regular.price / regular.gift.coins;
            return Math.Max(0, worth / sale.price - 1);
        }

        private static BonusGift getWeekendGift(string purchaseId)
        {
            Purchase purchase = PricelistManager.Instance.pricelist.getPaymentPurchaseById(purchaseId);
            return purchase == null ? new BonusGift() : purchase.gift;
        }

        public static string getWeekendPurchaseJarQuantity(string purchaseId)
        {
            getWeekendGift(purchaseId).boosters.TryGetValue(Booster.Bomb, out int quantity);
            return quantity.ToString();
        }

        public static string getWeekendPurchaseStripedQuantity(string purchaseId)
        {
            getWeekendGift(purchaseId).boosters.TryGetValue(Booster.Stripes, out int quantity);
            return quantity.ToString();
        }

        // Whole hours of unlimited lives in the pack.
        public static int getWeekendSaleULives(string purchaseId)
        {
            return (int)(getWeekendGift(purchaseId).unlimitedLivesTime / TimeUtilsMS.hoursToMs(1));
        }
    }
}
