/*
 * Handles the backend authorization step of online troubleshooting: it reports whether the API is
 * online and, when a ticket still has that issue open, tries to sign in again with the stored
 * Facebook data.
 */
using UnityEngine;

namespace Sources.Backend.OnlineTroubleshoot {
    internal static class BackendAuthorization {
        public static void checkIfBackendIsAuthorized(CallbackSuccess callback) {
            if (Api.Instance.isOnline) {
                callback(true);
            }
            else {
                callback(false);
            }
        }

        private static void tryToGoOnline(CallbackSuccess callback) {
            SocialAuthData credentials = ApiAuth.getFbData();
            Api.Instance.authenticate(credentials, callback);
        }

        /// <summary>
        /// The callback always runs exactly once. The step is skipped when the issue is already
        /// resolved or internet access is not yet confirmed.
        /// </summary>
        public static void resolveIssue(IssueTicket ticket, CallbackVoid callback) {
            if (ticket.isResolved(OnlineIssue.BackendAuthorization)) {
                callback();
                return;
            }
            
            if (!ticket.isResolved(OnlineIssue.InternetConnection)) {
                callback();
                return;
            }

            // Re-authentication is tried only if the player has authorized before; first-time
            // players are logged and skipped.
            if (Api.Instance.hasAuthorizedAtLeastOnce()) {
                Debug.Log("Trying to authorize through backend");
                tryToGoOnline(isSuccess => {
                    if (isSuccess) {
                        // On success both the online mode and the ticket are updated before the
                        // callback runs.
                        ApiOnline.setOnlineMode();
                        ticket.resolve(OnlineIssue.BackendAuthorization);
                    }
                    Debug.Log("Reathorize result=" + isSuccess);
                    callback();
                });
            }
            else {
                Statistics2.logServiceEvent("OnlineTroubleshoot First Login Skip");
                callback();
            }
        }
    }
}
