/*
 * Accepts the player's pending payments one at a time through ApiPayments. For each accepted
 * payment that has a confirmation, it shows a success popup before moving on. At start, the
 * player's list is moved into a private queue and replaced with an empty list, so payments that
 * arrive later wait for the next run. A failed accept simply moves on to the next payment. When
 * the queue is empty, the route reports true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sources.Economics.Transactions.Routes
{
    public class ProcessPendingPaymentsRoute
    {
        private readonly GameScene _scene;
        private CallbackSuccess _last_callback;
        private Queue<PendingPayment> _pending_payments;

        public ProcessPendingPaymentsRoute(GameScene scene)
        {
            _scene = scene;
        }

        public void startProcessPendingPaymentsRoute(CallbackSuccess callback)
        {
            // Guards against overlapping runs; the new caller gets false, and the running run is
            // left untouched.
            if (_last_callback != null)
            {
                callback(false);
                return;
            }
            _last_callback = callback;

            Player player = Api.Instance.currentPlayer;

            // Taken as a snapshot, so changes to the player's list during processing do not affect
            // this run.
            _pending_payments = new Queue<PendingPayment>(player.pendingPayments);
            player.pendingPayments = new List<PendingPayment>();

            processNextPendingPayment();
        }

        private void processNextPendingPayment()
        {
            // An empty list at start reports true immediately, with no loading screen and no
            // popup.
            if (_pending_payments.Count == 0)
            {
                success();
                return;
            }

            PendingPayment payment_info = _pending_payments.Dequeue();
            acceptPayment(payment_info);
        }

        private void acceptPayment(PendingPayment payment_info)
        {
            _scene.loading.show();
            ApiPayments.Instance.acceptPaymentId(payment_info, delegate(bool success) 
            {
                _scene.loading.hide();

                if (success)
                {
                    showResultWindow(payment_info);
                }
                else
                {
                    // The failed payment has already been removed from the player's list, so it is
                    // not retried in this run.
                    processNextPendingPayment();
                }
            });
        }

        private void showResultWindow(PendingPayment payment_info)
        {
            PaymentConfirmationInfo info = PaymentsManager.Instance.getConfirmationInfo(payment_info.productId);

            bool no_confirm = info == null || info.confirmationType == PaymentConfirmationInfo.ConfirmationType.NoConfirm;

            if (no_confirm)
            {
                if (info == null)
                    Debug.LogError("No confirmation for purchase=" + payment_info.productId);

                processNextPendingPayment();
                return;
            }

            PurchasePopUp.Params param = new PurchasePopUp.Params();
            param.info = info;
            param.status = PurchasePopUp.Status.Success;

            // Either closing the popup or pressing continue advances to the next queued payment.
            PurchasePopUp.createPopUp(_scene, param, popup =>
            {
                popup.signalOnClose.AddListener(processNextPendingPayment);
                popup.signalContinueClick.AddListener(processNextPendingPayment);
            });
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
            // The callback runs while _last_callback is still set, so a new start made from inside
            // it would be refused with false.
            if (_last_callback != null)
                _last_callback(success);

            _last_callback = null;
        }

        /// <summary>
        /// Starts the route and invokes callback whatever the outcome.
        /// </summary>
        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            scene.processPendingPaymentsRoute.startProcessPendingPaymentsRoute(delegate (bool success)
            {
                callback.Invoke();
            });
        }
    }
}
