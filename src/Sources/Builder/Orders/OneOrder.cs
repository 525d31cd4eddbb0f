/*
 * Plain data holders for a farm order (requested products, reward totals, hero and slot) and for a
 * hero's name and dialog text.
 */
using System.Collections.Generic;
using Sources.Builder.Entities;

namespace Sources.Builder.Orders {

    public class OneOrder {
        public OrderState state;
        public int orderId;
        public List<ProductQuantity> products;
        public long canceledOrderEndTime;
        public int experience;
        public int crystals;
        public int heroId;
        public int speedUpPrice;

        /// <summary>
        /// The generator uses the parameterless constructor instead and sets orderId to the slot
        /// index afterwards.
        /// </summary>
        public OneOrder(int id) {
            this.orderId = id;
        }

        public OneOrder() {
        }
    }

    public class OrderHeroInfo {
        public string name;
        public string dialog;
        public int heroId;
    }
}
