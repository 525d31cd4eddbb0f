/*
 * Runs a list of asynchronous steps one after another, each step receiving a callback that starts
 * the next. startMiniRoute gives every step the same scene and MiniRouteParams object, so flags
 * set by one step are visible to the steps after it; startRoutes does the same without the
 * parameters. If every step calls back synchronously, the whole chain runs inside the first call.
 */
using System.Collections.Generic;

public class MiniRouteParams
{
    public bool freshStart;

    public bool hasJustWonLevel;

    public bool rateGamePopUpWasJustShown;

    public bool likePopUpWasJustShown;

    public bool inviteFriendsPopUpWasJustShown;

    private bool _promo_shown;

    /// <summary>
    /// Returns true on the first call for this instance only, so one route run can show at most one
    /// promo through it.
    /// </summary>
    public bool tryShowPromo()
    {
        if (_promo_shown)
        {
            return false;
        }

        _promo_shown = true;

        return true;
    }
}

public static class MiniRouteRunner
{
    private static class Worker<T>
    {
        public delegate void Processor(T item, CallbackVoid singleCallback);
        public static void run(List<T> list, Processor fn, CallbackVoid callback)
        {
            // The list is copied into the queue, so changing it after the call does not affect the
            // run; an empty list calls the final callback at once.
            var queue = new Queue<T>(list);
            CallbackVoid nextTask = null;
            nextTask = delegate
            {
                if (queue.Count > 0)
                {
                    var item = queue.Dequeue();
                    // Each item gets its own guard, so a processor that calls back twice still
                    // advances the queue only once.
                    var next_called = false;
                    fn(item, 
                        delegate
                        {
                            if (next_called == false)
                            {
                                next_called = true;
                                nextTask();
                            }
                        });
                }
                else
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            };

            nextTask();
        }
    }

    public static void startMiniRoute(GameScene scene, 
        MiniRouteParams args,
        List<MiniRoute> list,
        CallbackVoid callback)
    {
        Worker<MiniRoute>.run(list, 
            delegate(MiniRoute item, CallbackVoid singleCallback)
            {
                item(scene, args, singleCallback);
            }, callback);
    }

    public static void startRoutes(GameScene scene,
        List<Route> list,
        CallbackVoid callback)
    {
        Worker<Route>.run(list, 
            delegate(Route item, CallbackVoid singleCallback)
            {
                item(scene, singleCallback);
            }, callback);
    }
}
