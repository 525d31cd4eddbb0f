/*
 * Pairs a product id with a quantity and converts it to and from a JSON object with the keys "id"
 * and "quantity".
 */
namespace Sources.Builder.Entities
{
    public class ProductQuantity : JSONSupport
    {
        public int productId;
        public int quantity;
        
        public ProductQuantity()
        {
        }
        
        public override JSONObject toJSON()
        {
            var result = new JSONObject();
            result.set("id", productId);
            result.set("quantity", quantity);
            return result;
        }
        
        public override void fromJSON(JSONObject obj)
        {
            productId = obj.getInt("id");
            quantity = obj.getInt("quantity");
        }
    }
}
