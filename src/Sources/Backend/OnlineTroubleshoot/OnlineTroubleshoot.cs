/*
 * Tries to bring the game back online: checks the internet with a ping, then whether the backend
 * session is authorized, and if not signs in again. Reports whether no issue is left.
 */
namespace Sources.Backend.OnlineTroubleshoot
{
    public static class OnlineTroubleshoot
    {
        private const float PING_TIMEOUT = 8f;

        public static void tryFixOnlineIssue(CallbackSuccess callback)
        {
            IssueTicket ticket = new IssueTicket();
            ApiOnline.runOnlineCheck(PING_TIMEOUT, hasInternet =>
            {
                ticket.addResult(OnlineIssue.InternetConnection, hasInternet);
                BackendAuthorization.checkIfBackendIsAuthorized(isAuthorized =>
                {
                    ticket.addResult(OnlineIssue.BackendAuthorization, isAuthorized);
                    BackendAuthorization.resolveIssue(ticket, () =>
                    {
                        if (ticket.hasUnresolvedIssues())
                            UnityEngine.Debug.Log("[OnlineTroubleshoot] unresolved: " + ticket.getUnresolvedListDebug());
                        callback(!ticket.hasUnresolvedIssues());
                    });
                });
            });
        }
    }
}
