/*
 * Runs the push-permission check only when the player's next level is above 3 and the route is not
 * on a fresh start; otherwise the callback runs at once.
 */
using UnityEngine;

namespace Sources.Platform.Pushes.Routes
{
    public class PushMiniRoute
    {
        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            bool ready = LevelManager.Instance.playerNextLevel > 3 && !args.freshStart;
            if (ready)
            {
                PushPermissionRoute.checkPushPermissions(scene, callback);
            }
            else
            {
                callback();
            }
        }

    }
}
