/*
 * Sends game analytics as Facebook app events. Each event gets launch, level and version
 * parameters merged in and the caller's extra values copied over, plus a value to sum when one is
 * given or can be taken from an int accumulated value. Nothing is sent until onSdkReady finds the
 * SDK initialised. Before that, first-session and service events wait in a shared static queue
 * that onSdkReady replays, while all other events are dropped. Launch and level come from
 * setUserData, and logLevelUp can raise the level.
 */
using System.Collections.Generic;
using Facebook.Unity;
using System;
using UnityEngine;

public class Statistics2_Facebook : Statistics2_Provider
{
    public Statistics2_Facebook ()
    {
    }

    /// <summary>
    /// Only caches launch and level for later events; an exception, such as one from null data, is
    /// logged rather than thrown.
    /// </summary>
    public override void setUserData (Statistics2.UserData data)
    {
        try
        {
            launch = data.launch;
            currentLevel = data.level;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
        }
    }

    public override void logLevelUp (int new_level)
    {
        // currentLevel only ever grows here: at level 7, a call with 5 leaves it at 7, while the
        // event itself still reports 5.
        if (new_level > currentLevel)
            currentLevel = new_level;

        if (canUseSdk)
        {
            var args = new Dictionary<string, object> {
                {"fb_level", new_level.ToString ()}
            };
            logFacebookEvent ("fb_mobile_level_achieved", null, args);
        }
    }

    /// <summary>
    /// Reads the shared version data on every call, so each event carries the values current at
    /// that moment; fb_level mirrors level.
    /// </summary>
    private Dictionary<string, object> getDefaultParameters ()
    {
        var version = Statistics2.versionData;
        var args = new Dictionary<string, object> {
            {"launch", launch},
            {"level", currentLevel},
            {"fb_level", currentLevel},
            {"build", version.buildVersion},
            {"gameVersion", version.analyticsActiveVersion},
            {"installVersion", version.analyticsInstallVersion},
        };
        return args;
    }

    /// <summary>
    /// Fills in defaults only for keys the caller didn't set, so an event's own level wins over
    /// currentLevel. The dictionary passed in is changed in place and returned.
    /// </summary>
    private Dictionary<string, object> appendDefaultParameters (Dictionary<string, object> original)
    {
        var defaults = getDefaultParameters ();
        foreach (var pair in defaults)
        {
            var key = pair.Key;
            var value = pair.Value;

            if (!original.ContainsKey (key))
                original [key] = value;
        }
        return original;
    }

    /// <summary>
    /// Drops the event unless the SDK is usable. Extra values overwrite keys already in parameters,
    /// and defaults fill only what is still missing, so extra values take priority, then the
    /// caller's dictionary, then the defaults.
    /// </summary>
    private void logFacebookEvent (string name, float? valueToSum, Dictionary<string, object> parameters, StatisticsParameters additionalParameters = null)
    {
        if (!canUseSdk)
            return;
        try
        {
            if (additionalParameters != null)
            {
                // An explicit valueToSum takes precedence. Otherwise an int accumulated value is
                // used, and any other type only logs a warning; an accumulated int 3 with
                // valueToSum null sums 3.
                if (additionalParameters.accumulatedValue != null && valueToSum == null)
                {
                    var value = additionalParameters.accumulatedValue;
                    if (value.type == StatisticsParameters.Type.Integer)
                        valueToSum = value.intValue;
                    else
                        Debug.LogWarning ("Can't sum value of type " + value.type);
                }
                foreach (KeyValuePair<string, StatisticsParameters.Value> pair in additionalParameters.values)
                {
                    var key = pair.Key;
                    var value = pair.Value;

                    if (value.type == StatisticsParameters.Type.String)
                        parameters [key] = value.stringValue;
                    else if (value.type == StatisticsParameters.Type.Integer)
                        parameters [key] = value.intValue;
                    else
                        Debug.LogWarning ("Not supported parameter type: " + value.type + " (" + key + ")");
                }
            }
            parameters = appendDefaultParameters (parameters);
            // Any exception here is logged and not rethrown, so a failed event never reaches the
            // caller.
            FB.LogAppEvent (name, valueToSum, parameters);
        }
        catch (Exception e)
        {
            Debug.LogException (e);
        }
    }

    public override void logLevelWin (int level, StatisticsParameters additionalParameters)
    {
        // Setting level under both keys keeps the defaults from replacing them with currentLevel.
        var args = new Dictionary<string, object> {
            {"level", level},
            {"fb_level", level}
        };
        logFacebookEvent ("Level Win", null, args, additionalParameters);
    }

    public override void logLevelLose (int level, StatisticsParameters additionalParameters)
    {
        var args = new Dictionary<string, object> {
            {"level", level},
            {"fb_level", level}
        };
        logFacebookEvent ("Level Lose", null, args, additionalParameters);
    }

    /// <summary>
    /// Starts from an empty dictionary, so only extra values and defaults are sent.
    /// </summary>
    public override void logEvent (string name, StatisticsParameters additionalArguments)
    {
        logFacebookEvent (name, null, new Dictionary<string, object> (), additionalArguments);
    }

    public override void logFlowPoint (string category, string name)
    {
        var args = new Dictionary<string, object> {
            {"category", category},
            {"name", name},
            {"fb_content_id", category + " - " + name},
        };
        logFacebookEvent ("Flow Point", null, args);
    }

    public override void logTutorialStart (string tutorial_id)
    {
        var args = new Dictionary<string, object> {
            {"fb_content_id", tutorial_id},
        };
        logFacebookEvent ("Mini Tutorial Start", null, args);
    }

    public override void logTutorialFinish (string tutorial_id, TutorialState state)
    {
        // fb_success is 1 only for TutorialState.Passed and 0 for every other state.
        var args = new Dictionary<string, object> {
                {"fb_content_id", tutorial_id},
                {"fb_success", state == TutorialState.Passed ? 1 : 0},
                {"state", state.ToString()},
            };
        logFacebookEvent ("Mini Tutorial Finish", null, args);
    }

    public override void logAhaMoment ()
    {
        // Sends two events: a plain named one, and a standard tutorial-completion event tagged
        // aha-moment.
        logFacebookEvent ("Aha Moment", null, new Dictionary<string, object> ());
        var args = new Dictionary<string, object> {
            {"fb_content_id", "aha-moment"},
            {"fb_success", 1},
        };
        logFacebookEvent ("fb_mobile_tutorial_completion", null, args);
    }

    public override void logRealMoneyPayment (string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product,
            StatisticsParameters additionalArguments)
    {
        // Returns before price is read when the SDK can't be used.
        if (!canUseSdk)
            return;

        var args = new Dictionary<string, object> {
            {"fb_content_id", productId},
            {"fb_currency", price.currency},
            {"fb_content_type", category},
            {"category", category},
        };
        logFacebookEvent ("Purchase Finished", (float)price.amount, args, additionalArguments);
        // A fresh dictionary is built because logFacebookEvent changes the one it receives by
        // adding extra and default keys.
        args = new Dictionary<string, object> {
            {"fb_content_id", productId},
            {"fb_currency", price.currency},
            {"fb_content_type", category},
            {"category", category},
        };
        // Also reports a standard purchase, with defaults appended but without the caller's extra
        // values.
        FB.LogPurchase ((float)price.amount, price.currency, appendDefaultParameters (args));
    }

    public override void logRealMoneyPaymentInitiated (string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product,
            StatisticsParameters additionalArguments)
    {
        if (!canUseSdk)
            return;
        var args = new Dictionary<string, object> {
            {"fb_content_id", productId},
            {"fb_currency", price.currency},
            {"fb_content_type", category},
            {"category", category},
        };
        // An amount is always passed, so any accumulated value in additionalArguments is ignored
        // for both events.
        logFacebookEvent ("Purchase Initiated", (float)price.amount, args, additionalArguments);

        args = new Dictionary<string, object> {
            {"fb_content_id", productId},
            {"fb_currency", price.currency},
            {"fb_content_type", category},
            {"category", category},
        };
        logFacebookEvent ("fb_mobile_initiated_checkout", (float)price.amount, args, additionalArguments);
    }

    public override void logInnerMoneyPayment (string product_id, int product_quantity, int price_amount, string price_currency_id, string category, StatisticsParameters additionalArguments)
    {
        if (!canUseSdk)
            return;
        var args = new Dictionary<string, object> {
            {"fb_content_id", product_id},
            {"fb_content_type", price_currency_id},
            {"price", price_amount},
            {"quantity", product_quantity},
            {"category", category},
        };
        // The in-game price is summed as a float, and its currency id is sent as the content type.
        logFacebookEvent ("Inner Purchase", (float)price_amount, args, additionalArguments);

        args = new Dictionary<string, object> {
            {"fb_content_id", product_id},
            {"fb_content_type", price_currency_id},
            {"price", price_amount},
            {"quantity", product_quantity},
            {"category", category},
        };
        logFacebookEvent ("fb_mobile_spent_credits", (float)price_amount, args, additionalArguments);
    }

    public override void logRealMoneyPaymentCancel (string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product,
            StatisticsParameters additionalArguments)
    {
        if (!canUseSdk)
            return;

        // A missing price becomes amount 0 with currency "XXX", so the event still sends with a
        // sum of 0.
        if (price == null)
            price = new InAppPrice (0, "XXX");

        var args = new Dictionary<string, object> {
            {"fb_content_id", productId},
            {"fb_currency", price.currency},
            {"fb_content_type", category},
            {"category", category},
        };
        logFacebookEvent ("Purchase Canceled", (float)price.amount, args, additionalArguments);
    }

    public override void logFirstSessionStep (int stepId, string stepName, long stepDurationMiliseconds)
    {
        // Queued until onSdkReady if the SDK isn't ready yet; once it is ready, the event is sent
        // at once, or dropped when the SDK is unusable.
        waitSdk (() => {
            // stepDuration stays a long here, unlike the int that the devtodev provider sends.
            var args = new Dictionary<string, object> {
                {"stepId", stepId},
                {"stepName", stepName},
                {"stepDuration", stepDurationMiliseconds},
            };
            logFacebookEvent ("First Session Step", null, args);
        });
    }

    public override void logFirstSessionFinish(FirstSessionFinishReason reason, int lastEventId, string lastEventTitle)
    {
        waitSdk(() => {
            // Only Completed and Skipped send an event; the check runs inside the deferred callback,
            // using the captured values.
            if (reason == FirstSessionFinishReason.Completed)
            {
                var args = new Dictionary<string, object> {
                    {"stepId", lastEventId},
                    {"stepName", lastEventTitle},
                };
                logFacebookEvent("First Session Completed", null, args);
            }
            else if (reason == FirstSessionFinishReason.Skipped)
            {
                var args = new Dictionary<string, object> {
                    {"stepId", lastEventId},
                    {"stepName", lastEventTitle},
                };
                logFacebookEvent("First Session Skipped", null, args);
            }
        });
    }

    public override void logServiceEvent(string type)
    {
        waitSdk(() => {
            var args = new Dictionary<string, object> {
                { "type", type },
            };
            logFacebookEvent("Service Event", null, args);
        });
    }

    /// <summary>
    /// Static, so readiness is shared by all instances: sdkReady means onSdkReady has run, and
    /// canUseSdk means the SDK was also initialised at that time.
    /// </summary>
    private static bool sdkReady = false;
    private static bool canUseSdk = false;

    /// <summary>
    /// Detaches the queue before running it, so each callback runs once and anything added
    /// meanwhile lands in the new list.
    /// </summary>
    static void notifyWaitingEvent ()
    {
        if (waitingSdk.Count > 0)
        {
            List<CallbackVoid> list = waitingSdk;
            waitingSdk = new List<CallbackVoid> ();
            foreach (var callback in list)
            {
                callback ();
            }
        }
    }

    private static List<CallbackVoid> waitingSdk = new List<CallbackVoid> ();

    /// <summary>
    /// Before onSdkReady the callback is queued; afterwards it runs at once only if the SDK is
    /// usable, and is discarded otherwise.
    /// </summary>
    private static void waitSdk (CallbackVoid callback)
    {
        if (sdkReady)
        {
            if (canUseSdk)
                callback ();
        }
        else
            waitingSdk.Add (callback);
    }

    /// <summary>
    /// The only place where sdkReady and canUseSdk become true. Usability is fixed by
    /// FB.IsInitialized at this moment. Queued callbacks run even when the SDK is not initialised,
    /// but each logFacebookEvent inside them returns early.
    /// </summary>
    public static void onSdkReady ()
    {
        sdkReady = true;
        if (FB.IsInitialized)
            canUseSdk = true;
        notifyWaitingEvent ();
    }

    /// <summary>
    /// Both stay -1 until setUserData runs.
    /// </summary>
    private int launch = -1;
    private int currentLevel = -1;
}
