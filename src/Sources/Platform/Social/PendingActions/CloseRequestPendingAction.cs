/*
 * Defines a pending action that closes a social request by id. It stores the id under "requestId"
 * in its parameters, and updatePlayer removes that request from the player's local list through
 * SocialPendingActionsUtils. shouldBeRepeated always returns true.
 */
using Sources.Platform.Social.Requests;
using System.Collections.Generic;


namespace Sources.Platform.Social.PendingActions
{
    public class CloseRequestPendingAction: Sources.Backend.PendingActions.PendingAction
    {
        public string requestId;

        private const string JSON_REQUEST_ID = "requestId";

        public CloseRequestPendingAction(): base(Sources.Backend.PendingActions.PendingActionType.SocialCloseRequest) { }

        protected override JSONObject getActionParams()
        {
            JSONObject obj = new JSONObject();
            obj.set(JSON_REQUEST_ID, requestId);
            return obj;
        }

        protected override void readActionParams(JSONObject obj)
        {
            requestId = obj.getString(JSON_REQUEST_ID);
        }

        public override void updatePlayer(Player player)
        {
            SocialPendingActionsUtils.deleteRequest(player.requests, requestId);
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }

    public static class SocialPendingActionsUtils
    {
        /// <summary>
        /// Removes only the first request with a matching id and then stops, so the loop never
        /// steps past an element shifted by RemoveAt; an unknown id leaves the list unchanged.
        /// </summary>
        public static void deleteRequest(List<RequestInfo> requests, string id)
        {
            for(int i = 0; i < requests.Count; i++)
            {
                if(requests[i].requestId == id)
                {
                    requests.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
