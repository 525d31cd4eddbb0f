/*
 * Sends game analytics events to Firebase Analytics and holds them back until the SDK reports that
 * it is ready. Each public log method builds its parameter list at call time and passes it to
 * logFirebaseCustomEvent. That method wraps the send in a callback and hands it to waitSdk, which
 * runs it at once, queues it, or drops it depending on the static flags. onSdkReady sets those
 * flags and drains the queue, so the queue and flags are shared by every instance and are guarded
 * by sdkLock. Before sending, logFirebaseEventCall turns each event name into a lowercase,
 * underscore-joined form.
 */
using UnityEngine;
using System.Collections.Generic;

using Firebase.Analytics;

 


public class Statistics2_Firebase : Statistics2_Provider
{
   

    
    

    /// <summary>
    /// Set to true once by onSdkReady inside sdkLock. It is volatile because waitSdk reads it
    /// without the lock on its fast path.
    /// </summary>
    private static volatile bool sdkReady = false;
    /// <summary>
    /// True only if onSdkReady was called with isSafeToUse true. Once sdkReady is true and this is
    /// false, waitSdk discards every new event.
    /// </summary>
    private static volatile bool canUseSdk = false;
    /// <summary>
    /// Callbacks that arrive before the SDK is ready. notifyWaitingEvent replaces this list with a
    /// fresh one rather than clearing it, so the old list can be walked outside the lock.
    /// </summary>
    private static List<CallbackVoid> waitingSdk = new List<CallbackVoid>();

 

    /// <summary>
    /// The name and args are fixed at call time. additionalArguments is read only when the callback
    /// runs, so changes made to it before the SDK is ready show up in the sent event.
    /// </summary>
    private static void logFirebaseCustomEvent(string name, List<Parameter> args = null, StatisticsParameters additionalArguments = null)
    {
        
        // The lambda captures name, args and additionalArguments, so nothing is sent until waitSdk
        // decides to run it.
        waitSdk(() => {
            try
            {
                // Extra values are merged only when args is non-null; with null args they are
                // ignored. They are appended to the caller's own list, and accumulatedValue is
                // never read here.
                if (args != null && additionalArguments != null)
                {
                    // Append additional values:
                    foreach (KeyValuePair<string, StatisticsParameters.Value> pair in additionalArguments.values)
                    {
                        string key = pair.Key;
                        StatisticsParameters.Value val = pair.Value;

                        // Only the two value types are mapped; any other type is logged as a
                        // warning and skipped while the rest are still sent.
                        switch (val.type)
                        {
                            case StatisticsParameters.Type.String:
                                args.Add(new Parameter(key, val.stringValue));
                                break;

                            case StatisticsParameters.Type.Integer:
                                args.Add(new Parameter(key, val.intValue));
                                break;

                            default:
                                Debug.LogWarning("Not supported parameter type: " + val.type + " (" + key + ")");
                                break;
                        }
                    }
                }

                logFirebaseEventCall(name, args);
            }
            catch (System.Exception e)
            {
                // The exception is caught inside the callback, so one failing event does not stop
                // notifyWaitingEvent from running the callbacks queued after it.
                Debug.LogError(e);
            }
        });
    }

    private static void logFirebaseEventCall(string name, List<Parameter> args = null)
    {
        try
        {
            // Firebase Analytics does not supports special symbols and only supports the small case letters.
            string validName = name.ToLower().Replace(" ", "_");

            {
                char[] cArr = validName.ToCharArray();
                // Keeps only letters, digits, whitespace and underscores. For example,
                // "Level-Win!" lowers to "level-win!" and filters down to "levelwin".
                cArr = System.Array.FindAll<char>(cArr, (char c) => (char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c == '_'));
                validName = new string(cArr);
            }

            // Callers that pass no parameter list use the single-argument LogEvent overload.
            if (args == null)
            {
                FirebaseAnalytics.LogEvent(validName);
            }
            else
            {
                FirebaseAnalytics.LogEvent(validName, args.ToArray());
            }

            
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            
        }
    }



    private static int getUserLevel()
    {
        // Returns 0 while no user data has been set, so purchase and generic events still carry a
        // level parameter.
        return Statistics2.userData != null ? Statistics2.userData.level : 0;
    }

    private static void setUserId( string userId ) {
        try {
            FirebaseAnalytics.SetUserId( userId );
        } catch( System.Exception e ) {
            Debug.LogError( e );
        }
    }



    public override void setUserData(Statistics2.UserData data)
    {
        try
        {
            // Kept per instance and sent as the "launch" parameter by most events. It stays -1
            // until this method runs.
            this.launch = data.launch;
            // The player id becomes the Firebase user id. A failure there is logged by setUserId
            // and does not undo the launch assignment.
            setUserId(data.playerId);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
            
    }

    public override void logLevelUp(int newLevel)
    {
        try {
            var args = new List<Parameter>() {
                new Parameter( FirebaseAnalytics.ParameterLevel, newLevel)
            };

            // Unlike the other events, the level-up event carries no launch value.
            logFirebaseCustomEvent( FirebaseAnalytics.EventLevelUp, args );
        } catch( System.Exception e ) {
            Debug.LogError( e );
        }
            
    }

    public override void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {

        try {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter( FirebaseAnalytics.ParameterLevel, getUserLevel()),
            new Parameter("productId", productId),
            new Parameter("category", category)
        };
            // On cancel the price is optional, and the parameter is left out when it is null.
            if( price != null )
                args.Add( new Parameter( "price", price.amount + price.currency ) );
            logFirebaseCustomEvent( "Purchase Canceled", args, additionalArguments );
        } catch( System.Exception e ) {
            Debug.LogError( e );
        }
    }

    public override void logRealMoneyPaymentInitiated(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        try
        {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter( FirebaseAnalytics.ParameterLevel, getUserLevel()),
            new Parameter("productId", productId),
            new Parameter("category", category)
        };
            if (price != null)
                args.Add(new Parameter("price", price.amount + price.currency));
            // The name is already lowercase with underscores, so normalizing leaves it unchanged.
            logFirebaseCustomEvent("purchase_initiated", args, additionalArguments);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logRealMoneyPayment(string transactionId, string productId, InAppPrice price, string category, INativeProduct fullInappProduct, StatisticsParameters additionalArguments)
    {
        try
        {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter( FirebaseAnalytics.ParameterLevel, getUserLevel()),
            new Parameter("productId", productId),
            new Parameter("category", category),
            new Parameter("price", price.amount + price.currency)
        };
            logFirebaseCustomEvent("purchase_finished", args, additionalArguments);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logInnerMoneyPayment(string product_id, int product_quantity, int price_amount, string price_currency_id, string category, StatisticsParameters additionalArguments)
    {
        try
        {
            // The in-game price is sent as a plain integer, with the currency id under the "type"
            // key.
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter( FirebaseAnalytics.ParameterLevel, getUserLevel()),
            new Parameter("productId", product_id),
            new Parameter("category", category),
            new Parameter("price", price_amount),
            new Parameter("quantity", product_quantity),
            new Parameter("type", price_currency_id)
        };
            logFirebaseCustomEvent("inner_purchase", args, additionalArguments);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logFlowPoint(string category, string name)
    {
        try
        {
            // The "id" value joins both parts; for example, category "shop" and name "open" give
            // "shop - open".
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter("category", category),
            new Parameter("name", name),
            new Parameter("id", category + " - " + name)
        };
            logFirebaseCustomEvent("flow_point", args);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logTutorialStart(string tutorial_id)
    {
        try
        {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter("id", tutorial_id)
        };
            logFirebaseCustomEvent("mini_tutorial_start", args);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logTutorialFinish(string tutorial_id, TutorialState state)
    {
        try
        {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter("id", tutorial_id),
            new Parameter("state", state.ToString())
        };
            logFirebaseCustomEvent("mini_tutorial_finish", args);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logLevelWin(int level, StatisticsParameters additionalArguments)
    {
        try
        {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter( FirebaseAnalytics.ParameterLevel, level)
        };
            logFirebaseCustomEvent("level_win", args, additionalArguments);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logLevelLose(int level, StatisticsParameters additionalArguments)
    {
        try
        {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter( FirebaseAnalytics.ParameterLevel, level)
        };
            logFirebaseCustomEvent("level_lose", args, additionalArguments);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logFirstSessionStep(int stepId, string stepName, long stepDurationMiliseconds)
    {
        try
        {
            var args = new List<Parameter>() {
            new Parameter("launch", launch),
            new Parameter("stepId", stepId),
            new Parameter("stepName", stepName),
            new Parameter("stepDuration", (int)stepDurationMiliseconds)
        };
            logFirebaseCustomEvent("first_session_step", args);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logEvent(string name, StatisticsParameters additionalArguments)
    {
        // A null name returns before any parameters are built. Any other name, including an empty
        // one, goes through the normalizer.
        if (name == null)
            return;
        try
        {
            var args = new List<Parameter>() {
                new Parameter("launch", launch),
                new Parameter( FirebaseAnalytics.ParameterLevel, getUserLevel())
            };
            logFirebaseCustomEvent(name, args, additionalArguments);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logFirstSessionFinish(FirstSessionFinishReason reason, int lastEventId, string lastEventTitle)
    {
        try
        {
            // This event sends only the step id and title, with no launch value.
            var args = new List<Parameter>() {
                new Parameter("stepId", lastEventId),
                new Parameter("stepName", lastEventTitle)
            };
            // Reasons other than Completed and Skipped send nothing.
            switch (reason)
            {
                case FirstSessionFinishReason.Completed:
                    logFirebaseCustomEvent("first_session_completed", args);
                    break;
                case FirstSessionFinishReason.Skipped:
                    logFirebaseCustomEvent("first_session_skipped", args);
                    break;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logServiceEvent(string type)
    {
        try
        {
            var args = new List<Parameter>() {
                new Parameter("launch", launch),
                new Parameter("type", type)
            };
            logFirebaseCustomEvent("service_event", args);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    public override void logAhaMoment()
    {
        try
        {
            var args = new List<Parameter>() {
                new Parameter("launch", launch)
            };
            logFirebaseCustomEvent("aha_moment", args);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }
    /// <summary>
    /// -1 marks that setUserData has not yet run on this instance.
    /// </summary>
    private int launch = -1;


    // onSdkReady comes on a worker thread: the queue is swapped and filled under sdkLock only.
    private static readonly object sdkLock = new object();

    /// <summary>
    /// Moves the queue out under the lock and then runs it without the lock. Other threads calling
    /// waitSdk are therefore not blocked while the queued events are sent.
    /// </summary>
    private static void notifyWaitingEvent()
    {
        List<CallbackVoid> bufferList;
        lock (sdkLock)
        {
            bufferList = waitingSdk;
            waitingSdk = new List<CallbackVoid>();
        }
        foreach (CallbackVoid callback in bufferList)
        {
            // Callbacks run on whichever thread called onSdkReady, in the order they were queued.
            callback();
        }
    }

    private static void waitSdk(CallbackVoid callback)
    {
        // This fast path reads the volatile flags without locking once the SDK is ready.
        if (sdkReady)
        {
            if (canUseSdk)
            {
                callback();
            }
            else
            {
                //Skip all calls - sdk is not working
            }
        }
        else
        {
            lock (sdkLock)
            {
                // The flag is checked again under the lock. If onSdkReady set it between the first
                // check and the lock, adding the callback now would place it in a list that has
                // already been drained.
                if (!sdkReady)
                {
                    waitingSdk.Add(callback);
                    return;
                }
            }
            // Reached only when sdkReady became true in that window, so this recursion takes the
            // ready branch at once.
            waitSdk(callback);
        }
    }

    /// <summary>
    /// Sets the flags and then runs every queued callback. A later call with false does not reset
    /// canUseSdk, because the flag is only ever set to true.
    /// </summary>
    public static void onSdkReady(bool isSafeToUse)
    {
        lock (sdkLock)
        {
            if (isSafeToUse)
            {
                canUseSdk = true;
            }
            // sdkReady is written after canUseSdk. A thread that sees sdkReady as true through the
            // volatile read therefore also sees the final canUseSdk value.
            sdkReady = true;
        }
        notifyWaitingEvent();
    }
}
