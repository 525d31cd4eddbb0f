/*
 * Sends a subset of events to Unity Analytics as custom events, each with a small string-keyed
 * dictionary. Level numbers are sent as zero-padded four-character strings so they sort as text.
 * Methods not overridden here, such as payment-initiated, first-session, service, aha-moment and
 * generic events, fall back to the base forwarding to redirect. Transaction ids and additional
 * arguments are ignored, and real-money prices are not sent.
 */
using UnityEngine;
using System.Collections.Generic;



public class Statistics2_UnityAnalytics : Statistics2_Provider
{

    /// <summary>
    /// Left-pads with zeros to at least four characters; for example, 7 becomes "0007", while 12345
    /// stays "12345".
    /// </summary>
    private string levelIdToString( int id )
    {


        string txt = id.ToString();
        while (txt.Length < 4)
        {
            txt = "0" + txt;
        }
        return txt;
    }

    private string getCurrentLevelStr() {
        // The current level is read from the global Statistics2.userData at call time.
        int value = Statistics2.userData.level;
        return levelIdToString( value );
    }

    public override void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {

        string eventName = "Payment.Cancel";
        var dict = new Dictionary<string, object>();
        dict.Add("category", category);
        dict.Add("productId", productId);
        dict.Add("level", getCurrentLevelStr());
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }

    public override void logRealMoneyPayment(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {

        string eventName = "Payment.Success";
        var dict = new Dictionary<string, object>();
        dict.Add("category", category);
        dict.Add("productId", productId);
        dict.Add("level", getCurrentLevelStr());
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }

    public override void setUserData(Statistics2.UserData data)
    {
        UnityEngine.Analytics.Analytics.SetUserId(data.playerId);
    }

    public override void logInnerMoneyPayment(string product_id, int product_quantity, int price_amount, string price_currency_id, string category, StatisticsParameters additionalArguments)
    {
        string eventName = "InnerPayment";
        var dict = new Dictionary<string, object>();
        dict.Add("category", category);
        dict.Add("productId", product_id );
        dict.Add("level", getCurrentLevelStr());
        // The in-game price is added as an integer, not padded like the level.
        dict.Add("price", price_amount );

        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
        
    }

    public override void logFlowPoint(string category, string name) {
        // The event name is built from both parts, with no parameters; for example, "shop" and
        // "open" give "shop - open".
        UnityEngine.Analytics.Analytics.CustomEvent(category + " - " + name);
    }

    public override void logTutorialStart(string tutorial_id) {
        UnityEngine.Analytics.Analytics.CustomEvent("Tutorial - " + tutorial_id);
    }

    public override void logTutorialFinish(string tutorial_id, TutorialState state) {
        // The tutorial id becomes part of the event name, so each tutorial is a separate event.
        string eventName = "Tutorial Finish - " + tutorial_id;
        var dict = new Dictionary<string, object>();
        dict.Add("state", state.ToString());
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }


    public override void logLevelUp(int new_level)
    {
        string eventName = "LevelUp";
        var dict = new Dictionary<string, object>();
        dict.Add("level", levelIdToString(new_level));
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }

    public override void logLevelLose(int level, StatisticsParameters additionalArguments)
    {
        string eventName = "LevelLose";
        var dict = new Dictionary<string, object>();
        dict.Add("level", levelIdToString(level));
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }

    public override void logLevelWin(int level, StatisticsParameters additionalArguments)
    {
        string eventName = "LevelWin";
        var dict = new Dictionary<string, object>();
        dict.Add("level", levelIdToString(level));
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }

}
