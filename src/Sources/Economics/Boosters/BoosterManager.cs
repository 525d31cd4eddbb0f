/*
 * The player's boosters. Quantities live in Player.boosters, indexed by server id (the Booster value + 1, as
 * in the price list), and
 * change only through UseBoosterAction / gifts / inner products. In a level a click selects a
 * booster the player has (or the one made unlimited) or asks for the buy pop-up; an applied booster
 * is charged by decrementBooster. The starting boosters chosen last time are remembered.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Economics.Boosters.PendingActions;
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.Economics.Boosters
{
    /// <summary>
    /// onPlayerUpdated overrides a hook of the EconomyManager base; the quantities are read from
    /// its player.
    /// </summary>
    public class BoosterManager : EconomyManager<BoosterManager>
    {
        private const string STORAGE_ACTIVE = "boosters.active";
        private const string STORAGE_HINT_SHOWN = "boosters.starterHintShown";
        /// <summary>
        /// 24 hours in milliseconds, compared with differences of TimeUtilsMS.Now.
        /// </summary>
        private static readonly long HINT_INTERVAL = 24 * 3600 * 1000L;

        public readonly SignalBooster signalBoosterSelected = new SignalBooster();
        public readonly SignalBooster signalBoosterUsed = new SignalBooster();
        public readonly SignalBooster signalInitiateBoosterBuyPopUp = new SignalBooster();
        public readonly SignalBoosterQuantity signalBoosterQuantityChanged = new SignalBoosterQuantity();

        /// <summary>
        /// The last quantity signalled for each booster. A booster missing from it counts as
        /// changed.
        /// </summary>
        private readonly Dictionary<Booster, int> _last = new Dictionary<Booster, int>();
        /// <summary>
        /// Set only by makeNextBoosterUnlimited. While it is true, isFree makes _unlimitedId cost
        /// nothing.
        /// </summary>
        private bool _nextUnlimited;
        private Booster _unlimitedId;

        public int getServerIdByBooster(Booster booster)
        {
            // Example: the Booster with enum value 0 has server id 1, which is also its index in
            // player.boosters.
            return (int)booster + 1;
        }

        public Booster getBoosterByServerId(int serverId)
        {
            // An unknown id is only logged. The cast still returns a Booster value that no member
            // names.
            if (!System.Enum.IsDefined(typeof(Booster), serverId - 1))
                Debug.LogError("Unknown booster server id " + serverId);
            return (Booster)(serverId - 1);
        }

        public Sprite getSpriteByBooster(Booster booster)
        {
            return GlobalIconStorage.Instance == null ? null : GlobalIconStorage.Instance.boosterIcons.getIcon(booster.ToString());
        }

        public int getBoosterQuantity(Booster booster)
        {
            List<int> boosters = player.boosters;
            int id = getServerIdByBooster(booster);
            // A null list, or an id past the end of the list, reads as 0.
            return boosters != null && id < boosters.Count ? boosters[id] : 0;
        }

        public BoosterInfo getBoosterDescription(Booster booster)
        {
            return ProductId_Inner.getBoosterInfo(booster);
        }

        // The packs x1, x3, x9, x18; discount is the saving against buying single ones.
        public List<BoosterPurchase> getBoosterPrice(Booster booster)
        {
            var result = new List<BoosterPurchase>();
            List<InnerProduct> products = ProductId_Inner.getBoosterPurhcases(booster);
            if (products == null)
                return result;
            // The first product's price serves as the single-unit base for every discount.
            int unitPrice = products[0].coinsPrice;
            foreach (InnerProduct product in products)
            {
                int quantity = product.boosterBenefits[booster];
                int full = unitPrice * quantity;
                // Example: with a unit price of 100, a pack of 3 at 250 has full 300, so the
                // discount is round(100 - 25000/300) = 17. isPopular is true only for the second
                // entry, because result.Count is 1 while that entry is being built.
                result.Add(new BoosterPurchase
                {
                    boosterInfo = getBoosterDescription(booster),
                    boosterQuantity = quantity,
                    product = product,
                    discount = full > 0 ? Mathf.RoundToInt(100f - 100f * product.coinsPrice / full) : 0,
                    isPopular = result.Count == 1
                });
            }
            return result;
        }

        public List<Booster> getStartingBoosters()
        {
            // A new list is built on each call, so callers may change it.
            return new List<Booster> { Booster.Start_Moves5, Booster.Start_BombStripe, Booster.Start_Super };
        }

        public bool isStartingBooster(Booster booster)
        {
            return getStartingBoosters().Contains(booster);
        }

        // The starting booster the player has most of.
        public Booster getMaxStartingBooster()
        {
            Booster best = Booster.Start_Moves5;
            foreach (Booster booster in getStartingBoosters())
            {
                // The strict comparison keeps the earlier booster on ties, and keeps Start_Moves5
                // when every count is zero.
                if (getBoosterQuantity(booster) > getBoosterQuantity(best))
                    best = booster;
            }
            return best;
        }

        // After a lost level from GameStory.STARTER_BOOSTER_HINT_MIN_LEVEL: the player owns starting boosters but chose none; at most once a day.
        public bool shouldShowStarterBoosterHint()
        {
            long now = TimeUtilsMS.Now;
            // Example: if the hint was shown at time T, a call at T plus 23 hours fails the
            // interval check.
            if (LevelManager.Instance.playerNextLevel < GameStory.STARTER_BOOSTER_HINT_MIN_LEVEL || getActiveBoosters().Count > 0 || getBoosterQuantity(getMaxStartingBooster()) <= 0 ||
                now - KeyValue.readLong(STORAGE_HINT_SHOWN) < HINT_INTERVAL)
                return false;
            // The time is written only when true is returned, so the next day is counted from the
            // last shown hint.
            KeyValue.writeLong(STORAGE_HINT_SHOWN, now);
            return true;
        }

        public List<Booster> getActiveBoosters()
        {
            var result = new List<Booster>();
            // The stored text is a list of enum ints separated by commas; parts that do not parse
            // as an int are skipped.
            foreach (string id in KeyValue.readString(STORAGE_ACTIVE).Split(','))
            {
                int value;
                if (int.TryParse(id, out value))
                    result.Add((Booster)value);
            }
            return result;
        }

        public void setActiveBoosters(List<Booster> boosters)
        {
            var ids = new List<string>();
            foreach (Booster booster in boosters)
                ids.Add(((int)booster).ToString());
            // The enum values are stored, not the server ids.
            KeyValue.writeString(STORAGE_ACTIVE, string.Join(",", ids));
        }

        // Charges one of each booster for a level start; false (and nothing charged) if one is missing.
        public bool useMultipleBoosters(List<Booster> boosters)
        {
            // Duplicates are counted first, so asking for two of one booster needs a quantity of
            // at least 2.
            var needed = new Dictionary<Booster, int>();
            foreach (Booster booster in boosters)
            {
                needed.TryGetValue(booster, out int count);
                needed[booster] = count + 1;
            }
            foreach (var pair in needed)
            {
                // Every count is checked before anything is queued, so a failure charges nothing.
                if (getBoosterQuantity(pair.Key) < pair.Value)
                    return false;
            }
            // An empty list succeeds without queuing an action.
            if (boosters.Count == 0)
                return true;
            // One action carries every id, duplicates included. isFree is not checked here, so the
            // unlimited booster is charged too.
            var action = new UseBoosterAction();
            foreach (Booster booster in boosters)
                action.useBooster(getServerIdByBooster(booster));
            // addAction applies the action to the current player at once and saves it, so
            // quantities drop before the server confirms.
            ApiPendingActions.Instance.addAction(action);
            return true;
        }

        public void makeNextBoosterUnlimited(bool isUnlimited, Booster booster)
        {
            // The setting stays until it is called again, for example with false.
            _nextUnlimited = isUnlimited;
            _unlimitedId = booster;
        }

        private bool isFree(Booster booster)
        {
            return _nextUnlimited && _unlimitedId == booster;
        }

        public void onBoosterClick(Booster booster, bool select, bool offerPurchase)
        {
            // With select false, an owned or free booster does nothing; with offerPurchase false,
            // a missing booster does nothing.
            if (getBoosterQuantity(booster) > 0 || isFree(booster))
            {
                if (select)
                    signalBoosterSelected.Invoke(booster);
            }
            else if (offerPurchase)
            {
                signalInitiateBoosterBuyPopUp.Invoke(booster);
            }
        }

        // A booster was applied on the board: charge it unless it is the unlimited one.
        public void decrementBooster(Booster booster)
        {
            if (!isFree(booster))
            {
                var action = new UseBoosterAction();
                action.useBooster(getServerIdByBooster(booster));
                ApiPendingActions.Instance.addAction(action);
            }
            // The used signal fires whether or not the booster was charged.
            signalBoosterUsed.Invoke(booster);
        }

        protected override void onPlayerUpdated(Player p)
        {
            // Every enum value is compared. Since _last starts empty, the first update signals all
            // boosters, and later updates signal only those whose quantity changed.
            foreach (Booster booster in System.Enum.GetValues(typeof(Booster)))
            {
                int quantity = getBoosterQuantity(booster);
                if (!_last.TryGetValue(booster, out int last) || last != quantity)
                {
                    _last[booster] = quantity;
                    signalBoosterQuantityChanged.Invoke(booster, quantity);
                }
            }
        }
    }
}
