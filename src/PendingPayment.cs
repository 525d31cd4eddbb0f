public class PendingPayment : JSONSupport {
    public string productId;
    public string paymentId;

    public PendingPayment() {
    }
    
    public override void fromJSON(JSONObject obj) {
        productId = obj.getString("pid");
        paymentId = obj.getString("paymentId");
    }
}
