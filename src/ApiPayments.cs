/*
 * Wraps the backend's in-app payment endpoints: getting a payment id for a product, checking a
 * store transaction, and accepting a pending payment, each sent as an authorized request with
 * results handed to callbacks. init registers restoreProduct with PaymentsManager; restoreProduct
 * chains getPaymentId and then isTransactionFinished, so a pending purchase gets a fresh payment
 * id before its transaction is checked. isTransactionFinished also confirms the product with
 * PaymentsManager and logs analytics for finished purchases.
 */
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;
using UnityEngine;

public class ApiPayments  {
    /// <summary>
    /// Created on the first access to Instance.
    /// </summary>
    private static ApiPayments _instance = null;
    public static ApiPayments Instance {
        get {
            if (_instance == null) {
                _instance = new ApiPayments();
            }
            return _instance;
        }
    }
    /// <summary>
    /// The server returns the id in a long form under "paymentId" and a short form under
    /// "shortPaymentId".
    /// </summary>
    public class PaymentId : JSONSupport {
        public string longId;
        public string shortId;

        public PaymentId() {
        }

        public override void fromJSON(JSONObject obj) {
            longId = obj.getString("paymentId");
            shortId = obj.getString("shortPaymentId");
        }
    }

    public void getPaymentId(InAppProduct product, CallbackPaymentId callback) {
        JSONObject req = JSONObject.createEmpty();

        Api.Instance.apiAuthRequest(30, "/play/eco/product/" + product.id + "/payment_id/", req,
            delegate(bool success, JSONType json, Api.ApiRequestStatus status) {
                // On failure the id is null, so callers must check success before reading it.
                if (!success) {
                    callback(false, null);
                    return;
                }

                JSONObject info = json.toObject();

                callback(true, JSONObject.read<PaymentId>(info));
            });
    }

    public delegate void CallbackPaymentId(bool success, PaymentId payment_id);

    public enum TransactionStatus {
        Unknown,
        Success,
        Failed,
        Processing,  // transaction can't be checked at this point. Should be processed later.
        AlreadyPurchased
    };

    public delegate void CallbackTransactionStatus(bool success, TransactionStatus status);

    public void isTransactionFinished(PaymentsManager.PaymentResult payment_result, CallbackTransactionStatus callback) {
        JSONObject req = JSONObject.createEmpty();
        req.set("paymentId", payment_result.paymentId);
        req.set("transactionId", payment_result.transactionId);

        Api.Instance.apiAuthRequest(30, "/play/eco/check_transaction/", req,
            (success, json, status) => {
                // A failed request is reported as success with status Processing rather than
                // Failed, so the caller keeps the purchase and can check it again later.
                if (!success) {
                    callback(true, TransactionStatus.Processing);
                    return;
                }

                JSONObject info = json.toObject();

                bool is_finished = info.getBool("success");
                bool already_purchased = info.getBool("alreadyPurchased");

                // alreadyPurchased wins over success. Both flags true gives AlreadyPurchased,
                // success alone gives Success, and neither gives Failed.
                if (already_purchased) {
                    callback(true, TransactionStatus.AlreadyPurchased);
                } else {
                    if (is_finished) {
                        callback(true, TransactionStatus.Success);
                    } else {
                        callback(true, TransactionStatus.Failed);
                    }
                }


                //ALWAYS confirm. Even if success==false.
                PaymentsManager.Instance.confirmProduct(payment_result);

                // is_finished is tested on its own, so a response with both flags true also logs a
                // payment. Logging happens after the callback and the confirmation.
                if (payment_result.product != null && is_finished) {
                    logPaymentSuccess(payment_result);
                }
            });
    }

    /// <summary>
    /// Reads product and paymentParams from the result without null checks, and casts the product's
    /// category to PaymentCategory.
    /// </summary>
    public void logPaymentSuccess(PaymentsManager.PaymentResult payment_result) {
        AnalyticsManager.Instance.logRealMoneyPayment(
            payment_result.transactionId,
            payment_result.product.id,
            payment_result.product.price,
            (PaymentCategory)payment_result.product.category,
            payment_result.storeProduct, payment_result.paymentParams.referer,
            payment_result.paymentParams.refererId
        );
    }
    /// <summary>
    /// Only the request's success flag reaches the callback; the response body is ignored.
    /// </summary>
    public void acceptPaymentId(PendingPayment payment_info, CallbackSuccess callback) {
        JSONObject req = new JSONObject();
        req.set("paymentId", payment_info.paymentId);

        Api.Instance.apiAuthRequest(30, "/play/eco/accept_payment/", req,
            (success, json, status) => {
                callback(success);
            });
    }

    /// <summary>
    /// If no payment id can be obtained, the chain stops silently. Otherwise the check's outcome is
    /// only written to the log.
    /// </summary>
    private void restoreProduct(PaymentsManager.PaymentResult product) {
        getPaymentId(product.product, (success, payment_id) => {
            if (success) {
                product.paymentId = payment_id.longId;
                isTransactionFinished(product, (server_success, status) =>
                        Debug.Log("Restore result=" + server_success + ", " + status.ToString()));
            }
        });
    }

    /// <summary>
    /// Registers restoreProduct as the handler PaymentsManager uses for pending purchases.
    /// </summary>
    public void init() {
        PaymentsManager.Instance.setPendingCallback(restoreProduct);
    }
}
