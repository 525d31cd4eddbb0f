/*
 * Decides when to ask the player to rate the game and runs that prompt. miniRoute checks
 * isTimeToShow, sets rateGamePopUpWasJustShown on the shared params so later steps can see it, and
 * starts a route object. That object records the showing, logs analytics and opens the popup; both
 * closing and rating end in onEnd, which hands control back to the caller once.
 */
using Sources.Platform.Analytics;
using UnityEngine;


public class RateMiniRoute
{
#region Private fields

    private GameScene _scene;

    private CallbackVoid _callback;

#endregion

#region Constructors

    private RateMiniRoute()
    {
    }

#endregion

#region Private methods

    /// <summary>
    /// Clearing the callback after the first call turns later calls into no-ops, so closing the
    /// popup after rating does not continue the chain a second time.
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

    private void startRate()
    {
        AnalyticsManager.Instance.logRateGameAction(AnalyticsManager.RateType.Rate_Clicked);

        RateGamePopUp.markRated();

        IsPackageInstalled.openStore(GameConfig.PackageId, IsPackageInstalled.OpenMode.Review);

        onEnd();
    }

    private void start()
    {
        RateGamePopUp.markShown();

        AnalyticsManager.Instance.logRateGameAction(AnalyticsManager.RateType.Rate_Promt_Opened);

        RateGamePopUp.create(_scene, onEnd, startRate);
    }

#endregion

#region Public static methods

    public static bool isTimeToShow(MiniRouteParams args)
    {
        if (!args.hasJustWonLevel)
        {
            return false;
        }

        var playerNextLevel = LevelManager.Instance.playerNextLevel;

        // only show popup for level 11 and up players
        if (playerNextLevel >= 11)
        {
            var lastShownLaunch = RateGamePopUp.getLastShownLaunch();
            if (lastShownLaunch == 0)
            {
                return true;
            }

            var rated = isRated();
            var playerLaunch = Api.Instance.currentPlayer.launch;
            // The required gap in launches grows with the launch count and doubles once rated. For
            // example, launch 30 with the last showing at launch 22 gives a delta of 8, below the
            // unrated threshold of 10, so no prompt; from launch 100 on, the threshold is 50
            // either way.
            var delta = playerLaunch - lastShownLaunch;

            if (playerLaunch < 20)
            {
                return delta >= (rated ? 10 : 5);
            }

            if (playerLaunch < 50)
            {
                return delta >= (rated ? 20 : 10);
            }

            if (playerLaunch < 100)
            {
                return delta >= (rated ? 40 : 20);
            }

            return delta >= 50;
        }

        return false;
    }

    private static bool isRated()
    {
        return RateGamePopUp.isRated();
    }

    public static void startRateRoute(GameScene scene, CallbackVoid callback)
    {
        var route = new RateMiniRoute();
        route._scene = scene;
        route._callback = callback;
        route.start();
    }

    public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
    {
        if (isTimeToShow(args))
        {
            args.rateGamePopUpWasJustShown = true;
            startRateRoute(scene, callback);
        }
        else
        {
            callback();
        }
    }

#endregion
}
