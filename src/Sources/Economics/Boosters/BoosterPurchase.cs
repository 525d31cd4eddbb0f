/*
 * Declares UnityEvent signals that carry a booster, or a booster with a quantity, and a plain
 * BoosterPurchase record of booster info, quantity, product, discount and popular flag.
 */
using Sources.Economics.Transactions;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.Economics.Boosters {
    public class SignalBooster : UnityEvent<Booster> { }
    public class SignalBoosterQuantity : UnityEvent<Booster, int> { }

    public class BoosterPurchase {
        public BoosterInfo boosterInfo;
        public int boosterQuantity;

        public InnerProduct product;
        public int discount = 0;

        public bool isPopular = false;
    }
}
