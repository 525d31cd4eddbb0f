/*
 * Holds one real-money purchase, made up of an id, a price and a bonus gift, and converts it to
 * and from JSON. On write, a null id and a non-positive price are left out, and the gift goes
 * under "benefit". On read, absent keys keep the current values, so the default empty BonusGift
 * stays when no benefit is present.
 */
using System;

namespace Sources.Economics.Transactions
{
    public class Purchase : JSONSupport
    {
        public String id;
        public int price;
        public BonusGift gift = new BonusGift();

        public override JSONObject toJSON()
        {
            JSONObject json = new JSONObject();

            if (id != null)
            {
                json.set("id", id);
            }

            if (price > 0)
            {
                json.set("price", price);
            }

            if (gift != null)
            {
                json.set("benefit", gift.toJSON());
            }

            return json;
        }

        public override void fromJSON(JSONObject obj)
        {
            if (obj.hasKey("id"))
            {
                id = obj.getString("id");
            }

            if (obj.hasKey("price"))
            {
                price = obj.getInt("price");
            }

            if (obj.hasKey("benefit"))
            {
                JSONObject benefitJson = obj.getObject("benefit");
                if (benefitJson != null)
                {
                    // Replaces the gift with a new instance read from the nested object instead of
                    // filling in the existing one.
                    gift = JSONObject.read<BonusGift>(benefitJson);
                }
            }
        }
    }
}
