/*
 * Forwards game analytics to devtodev: built-in calls for level-ups, real payments, in-game
 * currency purchases and tutorial progress, plus named custom events carrying the launch counter
 * and usually the player level. setUserData must come first: it sets or replaces the user id,
 * records the level, saves the id in PlayerPrefs and then initialises the SDK once. Most custom
 * events go through one helper that merges extra string and int parameters and logs exceptions
 * instead of throwing them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DevToDev;

public class Statistics2_DevToDev : Statistics2_Provider
{
    /// <summary>
    /// A null appVersion leaves the SDK's version untouched. The id saved by an earlier session is
    /// read back so setUserData can tell whether the player's id changed; with nothing saved it
    /// reads null.
    /// </summary>
    public Statistics2_DevToDev (string appId, string appSecret, string appVersion = null)
    {
        this.appId = appId;
        this.appSecret = appSecret;

        try
        {
            if (appVersion != null)
                Analytics.ApplicationVersion = appVersion;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
        }

        lastUserId = PlayerPrefs.GetString (KEY_LAST_ID, null);
    }

    /// <summary>
    /// Runs Initialize at most once. isInitMade is set only after Initialize returns, so if it
    /// throws the flag stays false and the next setUserData call tries again.
    /// </summary>
    private void performInit ()
    {
        if (isInitMade)
            return;

        try
        {
            Debug.Log ("[DevToDev] Init SDK UserID=" + lastUserId);
            Analytics.Initialize (appId, appSecret);
            isInitMade = true;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
        }
    }

    /// <summary>
    /// Takes the level from the shared Statistics2 user data, or 0 when none has been set.
    /// </summary>
    private static int getUserLevel ()
    {
        if (Statistics2.userData != null)
            return Statistics2.userData.level;
        return 0;
    }

    public override void setUserData (Statistics2.UserData data)
    {
        try
        {
            // Kept for later events, most of which attach it as the launch parameter.
            launch = data.launch;

            var newUserId = data.playerId;
            // A changed id with a known earlier one is moved over: the SDK is pointed at the old
            // id and then told to replace it. For example, saved "a" and new "b" give UserId = "a"
            // and then ReplaceUserId("a", "b"). With no saved id, or the same id, the new id is
            // set directly.
            if (newUserId != lastUserId && !string.IsNullOrEmpty(lastUserId))
            {
                Analytics.UserId = lastUserId;
                Analytics.ReplaceUserId(lastUserId, newUserId);
                Debug.Log("[DevToDev] Replace UserID=" + lastUserId + " to " + newUserId);
            }
            else
            {
                Analytics.UserId = newUserId;
            }

            Analytics.CurrentLevel(data.level);

            // Written only when the id changes. The saved value feeds the comparison above on the
            // next launch.
            if (lastUserId != newUserId)
                PlayerPrefs.SetString(KEY_LAST_ID, newUserId);

            lastUserId = newUserId;
            // Init follows setting the user id and level; every call after the first successful
            // one returns at once.
            performInit();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void logLevelUp (int newLevel)
    {
        try
        {
            Analytics.LevelUp(newLevel);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Copies each string or int entry of additionalArguments into args, warns about and skips any
    /// other type, then sends the event. Any exception, including one from the SDK, is logged and
    /// swallowed.
    /// </summary>
    private void logDevToDevCustomEvent (string name, CustomEventParams args, StatisticsParameters additionalArguments)
    {
        try
        {
            if (additionalArguments != null)
            {
                foreach (KeyValuePair<string, StatisticsParameters.Value> pair in additionalArguments.values)
                {
                    var key = pair.Key;
                    var value = pair.Value;

                    if (value.type == StatisticsParameters.Type.String)
                        args.AddParam(key, value.stringValue);
                    else if (value.type == StatisticsParameters.Type.Integer)
                        args.AddParam(key, value.intValue);
                    else
                        Debug.LogWarning("Not supported parameter type: " + value.type + " (" + key + ")");
                }
            }

            Analytics.CustomEvent(name, args);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void logLevelWin(int level, StatisticsParameters additionalArguments)
    {
        var args = new CustomEventParams();

        args.AddParam("launch", launch);
        args.AddParam("level", level);

        logDevToDevCustomEvent("Level Win", args, additionalArguments);
    }

    public override void logLevelLose(int level, StatisticsParameters additionalArguments)
    {
        var args = new CustomEventParams();

        args.AddParam("launch", launch);
        args.AddParam("level", level);

        logDevToDevCustomEvent("Level Lose", args, additionalArguments);
    }

    public override void logRealMoneyPayment(string transactionId, string productId, InAppPrice price, string category, INativeProduct fullInappProduct,
            StatisticsParameters additionalArguments)
    {
        // The key comes from the native product's transaction id, not from the transactionId
        // argument, and is cut to its first 60 characters; a 75-character id keeps characters 0 to
        // 59.
        var transactionIdKey = fullInappProduct.transactionID;
        if (transactionIdKey.Length > 60)
            transactionIdKey = transactionIdKey.Substring(0, 60);

        // The built-in payment gets the amount narrowed to float, and a custom event with the same
        // purchase details follows.
        Analytics.RealPayment(transactionIdKey, (float)price.amount, productId, price.currency);

        var args = new CustomEventParams();
        args.AddParam("launch", launch);
        args.AddParam("level", getUserLevel());
        args.AddParam("productId", productId);
        args.AddParam("category", category);
        // Amount and currency are joined with no separator, so amount 5 with currency "USD" gives
        // "5USD".
        args.AddParam("price", "" + price.amount + price.currency);

        logDevToDevCustomEvent("Purchase Finished", args, additionalArguments);
    }

    public override void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product,
            StatisticsParameters additionalArguments)
    {
        var args = new CustomEventParams();
        args.AddParam("launch", launch);
        args.AddParam("level", getUserLevel());
        args.AddParam("productId", productId);
        args.AddParam("category", category);
        // price may be null here, and the price parameter is then left out.
        if (price != null)
            args.AddParam("price", "" + price.amount + price.currency);
        
        logDevToDevCustomEvent("Purchase Canceled", args, additionalArguments);
    }

    public override void logRealMoneyPaymentInitiated(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product,
            StatisticsParameters additionalArguments)
    {
        var args = new CustomEventParams();
        args.AddParam("launch", launch);
        args.AddParam("level", getUserLevel());
        args.AddParam("productId", productId);
        args.AddParam("category", category);
        if (price != null)
            args.AddParam("price", "" + price.amount + price.currency);
        
        logDevToDevCustomEvent("Purchase Initiated", args, additionalArguments);
    }

    public override void logInnerMoneyPayment(string product_id, int product_quantity, int price_amount, string price_currency_id, string category, StatisticsParameters additionalArguments)
    {
        var args = new CustomEventParams();
        args.AddParam("launch", launch);
        args.AddParam("level", getUserLevel());
        args.AddParam("productId", product_id);
        args.AddParam("category", category);
        // Here price is the integer amount of in-game currency, and type names that currency.
        args.AddParam("price", price_amount);
        args.AddParam("quantity", product_quantity);
        args.AddParam("type", price_currency_id);

        logDevToDevCustomEvent("Inner Purchase", args, additionalArguments);
        
        Analytics.InAppPurchase(product_id, category, product_quantity, price_amount, price_currency_id);
    }

    public override void logFirstSessionStep (int stepId, string stepName, long stepDurationMiliseconds)
    {
        // Step 1 also marks the tutorial as started before the step is recorded; every step id
        // goes to the SDK's tutorial tracking.
        if (stepId == 1)
            Analytics.Tutorial(DevToDev.TutorialState.Start);

        Analytics.Tutorial(stepId);

        var args = new CustomEventParams();

        args.AddParam("launch", launch);
        args.AddParam("stepId", stepId);
        args.AddParam("stepName", stepName);
        // The long duration is narrowed to int; under the default unchecked arithmetic a value
        // past int range, such as 2147483648 ms, becomes -2147483648.
        args.AddParam("stepDuration", (int) stepDurationMiliseconds);

        // Unlike the level and purchase events, this one carries no level and goes straight to the
        // SDK rather than through logDevToDevCustomEvent.
        Analytics.CustomEvent("First Session Step", args);
    }

    public override void logServiceEvent(string type)
    {
        var args = new CustomEventParams();
        args.AddParam("launch", launch);
        args.AddParam("type", type);

        Analytics.CustomEvent("Service Event", args);
    }

    public override void logEvent(string name, StatisticsParameters additionalArguments)
    {
        var args = new CustomEventParams();
        args.AddParam("launch", launch);
        args.AddParam("level", getUserLevel());

        logDevToDevCustomEvent(name, args, additionalArguments);
    }

    public override void logFlowPoint (string category, string name)
    {
        var args = new CustomEventParams();

        args.AddParam("launch", launch);
        args.AddParam("category", category);
        args.AddParam("name", name);
        // id joins category and name, so "Menu" and "Play" give "Menu - Play".
        args.AddParam("id", category + " - " + name);

        Analytics.CustomEvent("Flow Point", args);
    }

    public override void logTutorialStart(string tutorial_id)
    {
        var args = new CustomEventParams();

        args.AddParam("launch", launch);
        args.AddParam("id", tutorial_id);

        Analytics.CustomEvent("Mini Tutorial Start", args);
    }

    public override void logTutorialFinish(string tutorial_id, TutorialState state)
    {
        var args = new CustomEventParams();

        args.AddParam("launch", launch);
        args.AddParam("id", tutorial_id);
        args.AddParam("state", state.ToString());

        Analytics.CustomEvent("Mini Tutorial Finish", args);
    }

    public override void logAhaMoment()
    {
        var args = new CustomEventParams();

        args.AddParam("launch", launch);

        Analytics.CustomEvent("Aha Moment", args);
    }

    public override void logFirstSessionFinish(FirstSessionFinishReason reason, int lastEventId, string lastEventTitle)
    {
        // Only Completed and Skipped are reported, and any other reason records nothing; lastEventId
        // and lastEventTitle are not used.
        if (reason == FirstSessionFinishReason.Completed)
        {
            Analytics.Tutorial(DevToDev.TutorialState.Finish);
        }
        else if (reason == FirstSessionFinishReason.Skipped)
        {
            Analytics.Tutorial(DevToDev.TutorialState.Skipped);
        }
    }

    private readonly string appId;
    private readonly string appSecret;

    private string lastUserId;
    private const string KEY_LAST_ID = "devtodevId";
    private bool isInitMade = false;
    /// <summary>
    /// Stays -1 until setUserData supplies the launch number, so events sent earlier carry -1.
    /// </summary>
    private int launch = -1;
}
