
/// <summary>
/// Runs the reset-progress flow: with no connection it shows a no-internet popup, otherwise a
/// confirmation popup. Confirming calls the server reset while a loading indicator is shown. On
/// failure, on cancel, or from the no-internet popup, onEnd calls the caller's callback once and
/// drops the references.
/// </summary>
public class ResetProgressRoute
{
#region Private fields

    private GameScene _scene;

    private CallbackVoid _callback;

#endregion

#region Constructors

    private ResetProgressRoute()
    {
    }

#endregion

#region Private methods

    private void onEnd()
    {
        // Nulling the callback makes a repeated onEnd a no-op.
        if (_callback != null)
        {
            _callback();
            _callback = null;
            _scene = null;
        }
    }

    private void performProgressReset()
    {
        _scene.loading.show();
        Api.Instance.resetProgress(delegate(bool success)
        {
            _scene.loading.hide();
            if (success)
            {
                // On success the game re-authenticates and opens the first scene; the route's
                // callback is not called on this path.
                ApiAuth.Instance.reAuthenticateWithSameData(getOpenFirstSceneTask(), () => { });
            }
            else
            {
                onEnd();
            }
        });
    }

    private LoadingTask getOpenFirstSceneTask()
    {
        return LoadGame.getOpenFirstSceneTask();
    }

    private void showNoInternet()
    {
        NoInternetPopUp.createWithCancel(_scene, onEnd);
    }

    private void showAreYouSure()
    {
        ResetProgressConfirmationPopUp.create(_scene, performProgressReset, onEnd);
    }

    private void start()
    {
        if (!ApiOnline.isOnline)
        {
            showNoInternet();
        }
        else
        {
            showAreYouSure();
        }
    }

#endregion

#region Public methods

    public static void startResetProgressRoute(GameScene scene, CallbackVoid callback)
    {
        var route = new ResetProgressRoute();
        route._scene = scene;
        route._callback = callback;
        route.start();
    }

#endregion
}
