/// <summary>
/// Pending purchase record pairing a product id with a payment id; the product id is stored under
/// the short key "pid", so fromJSON and toJSON must keep matching key names.
/// </summary>
public class PendingPayment : JSONSupport {
    public string productId;
    public string paymentId;

    public PendingPayment() {
    }
    
    public override void fromJSON(JSONObject obj) {
        productId = obj.getString("pid");
        paymentId = obj.getString("paymentId");
    }

    public override JSONObject toJSON() {
        JSONObject obj = new JSONObject();
        obj.set("pid", productId);
        obj.set("paymentId", paymentId);
        return obj;
    }
}
