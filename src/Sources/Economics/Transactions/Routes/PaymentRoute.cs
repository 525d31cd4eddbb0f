/*
 * Drives one real-money purchase from the store call through to granting it, and reports the
 * outcome once through the callback given to startPaymentRoute. The scene is blocked at the start
 * and unblocked in callCallback, and a second start during a running route is refused at once with
 * false. A canceled store result may get one troubleshoot-and-retry. A completed one is confirmed
 * either by polling the backend for pending payments or by polling the transaction status.
 * Confirmed payments are then handed to the scene's processPendingPaymentsRoute, and each finished
 * path ends in success() or cancel(), which reset the shared state.
 */
using Sources.Backend.OnlineTroubleshoot;
using Sources.Backend.PendingActions;
using Sources.Platform;
using Sources.Platform.Analytics;
using UnityEngine;

namespace Sources.Economics.Transactions.Routes
{
    public class PaymentRoute
    {
        private readonly GameScene _scene;
        /// <summary>
        /// Non-null exactly while a route is running, so it doubles as the busy flag checked in
        /// startPaymentRoute.
        /// </summary>
        private CallbackSuccess _last_callback;
        /// <summary>
        /// Holds the store result between the buy step and the validation steps; callCallback
        /// clears it.
        /// </summary>
        private PaymentsManager.PaymentResult _payment_result;

        public class Params
        {
            /// <summary>
            /// Not set by the constructor, so the caller must assign it before starting, because
            /// tryPurchaseIteration reads _params.product.
            /// </summary>
            public InAppProduct product;
            public readonly RefererCategory referal;
            public readonly string referalId;

            public Params(RefererCategory referal, string referalId = "")
            {
                this.referal = referal;
                this.referalId = referalId;
            }
        }

        private const float WAIT_INTERVAL = 1.5f;
        /// <summary>
        /// With checkRepeated starting at 0 and retrying while it is at most 4, a transaction gets
        /// six status checks spaced 1.5 s apart before the processing popup appears.
        /// </summary>
        private const int WAIT_FAILED_CHECKS = 4;
        private int checkRepeated;
        private Params _params;

        /// <summary>
        /// Limits troubleshooting to one attempt per route; startPaymentRoute resets it.
        /// </summary>
        private bool hasTriedTroubleshooting = false;

        private const int MAX_BACKEND_VALIDATIONS = 3;
        /// <summary>
        /// Delays grow linearly: 3.5, 7 and 10.5 s before the second, third and fourth backend
        /// checks.
        /// </summary>
        private const float DELAY_BETWEEN_VALIDATIONS = 3.5f;

        public PaymentRoute(GameScene scene)
        {
            _scene = scene;
        }

        public void startPaymentRoute(Params route_params, CallbackSuccess callback)
        {
            // The new caller gets false, while the running route and its callback continue
            // undisturbed.
            if (_last_callback != null)
            {
                callback(false);
                return;
            }

            hasTriedTroubleshooting = false;
            _last_callback = callback;
            _params = route_params;
            // Blocked before any async step; every exit goes through callCallback, which unblocks
            // it.
            _scene.blockScene();
            makePurchase();
        }

        private void makePurchase()
        {
            tryPurchaseIteration();
        }

        private void troubleshootAndRepeat()
        {
            hasTriedTroubleshooting = true;
            _scene.loading.show();

            Debug.Log("[PaymentRoute] Purchase failed, trying to fix issue");

            // The purchase is retried whatever isSuccess says, and because the flag is now set, a
            // second troubleshootable cancel falls through to the network-error or plain-cancel
            // branch.
            OnlineTroubleshoot.tryFixOnlineIssue((isSuccess) =>
            {
                _scene.loading.hide();

                Debug.Log("[PaymentRoute] Troubleshooting finished isSuccess=" + isSuccess);

                tryPurchaseIteration();
            });
        }

        private void tryPurchaseIteration()
        {
            _scene.loading.show();

            PaymentParams par = new PaymentParams(_params.referal, _params.referalId);
            PaymentsManager.Instance.buyProduct(_params.product, par, delegate (PaymentsManager.PaymentResult result)
            {
                _scene.loading.hide();

                // Checks run in this order: a one-time troubleshoot first, then the network-error
                // popup, then a plain cancel that is logged to analytics and shown.
                if (result.canceled)
                {
                    if (result.canBeTroubleshooted && !hasTriedTroubleshooting)
                    {
                        troubleshootAndRepeat();
                    }
                    else if (result.canceledNetworkError)
                    {
                        showNetworkError();
                    }
                    else
                    {
                        AnalyticsManager.Instance.logRealMoneyPaymentCancel(result.transactionId, _params.product.id, _params.product.price, (PaymentCategory)_params.product.category, result.storeProduct, _params.referal, _params.referalId);

                        showResultWindow(false);
                    }
                }
                else
                {
                    // Kept for the later status check and for logPaymentSuccess.
                    _payment_result = result;

                    if (PaymentProvider.Instance.isBackendValidation())
                        validateTransactionThroughBackend();
                    else
                        checkTransactionFinished();
                }
            });
        }

        private void notifyTransactionProcessing()
        {
            // Cancelling the popup ends the route with false.
            TransactionProcessingPopUp.create(_scene, new CallbackVoid(cancel), null);
        }

        private void validateTransactionThroughBackend(int triedBefore = 0)
        {
            Debug.Log("[Payment] Validating transaction try:" + triedBefore);

            _scene.loading.show();

            ApiPendingActions.Instance.updatePlayerFromBackend(30f, delegate (bool b, JSONType json, Api.ApiRequestStatus status) 
            {
                _scene.loading.hide();

                Player player = Api.Instance.currentPlayer;
                // Any pending payment counts as confirmation; it is not matched against this
                // transaction's id.
                bool has_transaction = player.pendingPayments.Count > 0;

                if (has_transaction)
                {
                    Debug.Log("[Payment] Valid transaction");
                    if(_payment_result != null)
                        ApiPayments.Instance.logPaymentSuccess(_payment_result);
                    processPendingPayment();
                }
                else
                {
                    Debug.Log("[Payment] No info about transaction");

                    // triedBefore runs 0, 1, 2, 3, so the fourth empty reply ends polling and
                    // shows the processing popup.
                    if (triedBefore >= MAX_BACKEND_VALIDATIONS)
                    {
                        notifyTransactionProcessing();
                    }
                    else
                    {
                        _scene.loading.show();
                        // For example, after the first empty reply (triedBefore 0) the wait is 3.5
                        // s, and after the third it is 10.5 s.
                        EachSecond.waitSeconds(DELAY_BETWEEN_VALIDATIONS * (triedBefore + 1), new CallbackVoid(() =>
                        {
                            _scene.loading.hide();
                            validateTransactionThroughBackend(triedBefore + 1);
                        }));
                    }
                }
            });
        }

        private void processPendingPayment()
        {
            _scene.processPendingPaymentsRoute.startProcessPendingPaymentsRoute(delegate(bool success)
            {
                if (success)
                    this.success();
                else
                    cancel();
            });
        }

        private void checkTransactionFinished()
        {
            _scene.loading.show();

            ApiPayments.Instance.isTransactionFinished(_payment_result, delegate(bool check_success, ApiPayments.TransactionStatus status)
            {
                _scene.loading.hide();

                // Both a failed request and an Unknown status go to the retry branch below.
                if (check_success && status != ApiPayments.TransactionStatus.Unknown)
                {
                    if (status == ApiPayments.TransactionStatus.Failed)
                    {
                        showResultWindow(false);
                    }
                    else if (status == ApiPayments.TransactionStatus.Processing)
                    {
                        notifyTransactionProcessing();
                    }
                    else if(status == ApiPayments.TransactionStatus.AlreadyPurchased)
                    {
                        // Already purchased counts as success without running the pending-payments
                        // route.
                        showResultWindow(true);
                    }
                    else
                    {
                        // Any other known status is treated as paid, and the pending payments are
                        // processed.
                        processPendingPayment();
                    }
                }
                else
                {
                    if (checkRepeated > WAIT_FAILED_CHECKS)
                    {
                        notifyTransactionProcessing();
                    }
                    else
                    {
                        checkRepeated += 1;
                        _scene.loading.show();
                        EachSecond.waitSeconds(WAIT_INTERVAL, new CallbackVoid(delegate
                        {
                            _scene.loading.hide();
                            checkTransactionFinished();
                        }));
                    }
                }
            });
        }

        private void showResultWindow(bool success)
        {
            PaymentConfirmationInfo info = PaymentsManager.Instance.getConfirmationInfo(_params.product);

            // A missing confirmation is handled like NoConfirm, but it is also logged as an error.
            bool no_confirm = info == null || info.confirmationType == PaymentConfirmationInfo.ConfirmationType.NoConfirm;

            if (no_confirm)
            {
                if(info == null)
                    Debug.LogError("No confirmation for purchase=" + _params.product.id);

                if (success)
                    this.success();
                else
                    cancel();
                return;
            }

            PurchasePopUp.Params param = new PurchasePopUp.Params();
            param.info = info;

            if (success)
                param.status = PurchasePopUp.Status.Success;
            else
                param.status = PurchasePopUp.Status.Fail;

            // Closing the popup and pressing continue lead to the same outcome.
            PurchasePopUp.createPopUp(_scene, param, delegate(PurchasePopUp popup)
            {
                if (success)
                {
                    popup.signalOnClose.AddListener(() => this.success());
                    popup.signalContinueClick.AddListener(() => this.success());
                }
                else
                {
                    popup.signalOnClose.AddListener(cancel);
                    popup.signalContinueClick.AddListener(cancel);
                }
            });
        }

        private void showNetworkError()
        {
            // Cancelling the no-internet popup ends the route with false, with no retry.
            NoInternetPopUp.createWithCancel(_scene, new CallbackVoid(cancel), null);
        }

        private void cancel()
        {
            callCallback(false);
        }

        private void success()
        {
            callCallback(true);
        }

        private void callCallback(bool success)
        {
            // Captured before the fields are reset, so the callback runs with the route already
            // idle and may start a new purchase.
            CallbackSuccess callback = _last_callback;

            _scene.unblockScene();
            _last_callback = null;
            _payment_result = null;
            _params = null;
            checkRepeated = 0;

            if (callback != null)
                callback(success);
        }
    }
}
