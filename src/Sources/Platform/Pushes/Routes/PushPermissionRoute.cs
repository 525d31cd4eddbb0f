/*
 * Requests push notification permission. In interactive mode it first shows a NotificationPopUp
 * whose two choices both end in onEnd; otherwise it asks directly through PushSupport. Because
 * needInteractivePermissions is fixed to false, checkPushPermissions takes the non-interactive
 * branch whenever permission is missing and the session flag is unset.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Sources.Platform.Pushes.Routes
{
    public class PushPermissionRoute
    {
        private GameScene _scene;
        private CallbackVoid _callback;
        private static bool _asked_in_session = false;

        private PushPermissionRoute()
        {

        }

        public static bool hasPermissions => PushSupport.hasGivenPermissions();


        /// <summary>
        /// Clears the callback after calling it, so a second end signal from the pop-up does
        /// nothing.
        /// </summary>
        private void onEnd()
        {
            if (_callback != null)
            {
                _callback();
                _callback = null;
                _scene = null;
            }
        }

        private void onAskPermission()
        {
            askNonInteractive(onEnd);
        }

        private void start()
        {
            NotificationPopUp.create(_scene, onAskPermission, onEnd);
        }

        #region static methods

        public static bool needInteractivePermissions => false;

        private static void askInteractive(GameScene scene, CallbackVoid callback)
        {
            PushPermissionRoute instance = new PushPermissionRoute();
            instance._scene = scene;
            instance._callback = callback;
            instance.start();
        }

        /// <summary>
        /// Does not wait for the user's answer: the callback runs right after the request is made.
        /// </summary>
        public static void askNonInteractive(CallbackVoid callback)
        {
            if (hasPermissions)
            {
                callback();
                return;
            }

            PushSupport.askForPermissions();
            callback.Invoke();
        }

        #endregion


        public static void onLaunch()
        {
            if (hasPermissions || !needInteractivePermissions)
            {
                askNonInteractive(() => { });
            }
        }

        public static void checkPushPermissions(GameScene scene, CallbackVoid callback)
        {
            // Only the interactive branch and the already-granted branch set the session flag, so
            // the non-interactive branch asks again on each call until permission is granted.
            if (_asked_in_session || hasPermissions)
            {
                _asked_in_session = true;
                callback();
            }
            else if (needInteractivePermissions)
            {
                _asked_in_session = true;
                askInteractive(scene, callback);
            }
            else
            {
                askNonInteractive(() => { Debug.Log("Non interactive ready"); });
                callback();
            }
        }
    }
}
