/*
 * Declares callback delegates for issue tickets and an enum of online checks: internet connection,
 * backend authorization and store loading.
 */
namespace Sources.Backend.OnlineTroubleshoot
{
    internal delegate void CallbackIssueTicket(IssueTicket issues);

    internal delegate void IssueTicketAsyncFunction(IssueTicket ticket, CallbackVoid callback);

    internal enum OnlineIssue
    {
        InternetConnection,
        BackendAuthorization,
        StoreLoaded
    }
}
