/*
 * Writes each statistics call as one readable console line with the "[Statistics2]" prefix instead
 * of sending it anywhere. Parameter bags are formatted by readAdditionalArguments, which tags each
 * value's type through getStringValue. Every base method is overridden without calling base, so
 * this provider never forwards to its redirect list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Statistics2_Log : Statistics2_Provider
{

    public override void setUserData(Statistics2.UserData data)
    {
        // Reads the global Statistics2.versionData in addition to the passed user data.
        Debug.Log("[Statistics2] setUserData " + data.playerId + " lev=" + data.level + " launch=" + data.launch +
            "\n[Statistics2] build=" + Statistics2.versionData.buildVersion + " installVersion=" + Statistics2.versionData.analyticsInstallVersion + " activeVersion=" + Statistics2.versionData.analyticsActiveVersion);
    }

    public override void logLevelUp(int new_level)
    {
        Debug.Log("[Statistics2] logLevelUp " + new_level);
    }

    /// <summary>
    /// Prefixes each value with its type tag; for example, an integer 5 prints as "(int)5" and a
    /// string "gold" as "(string)gold".
    /// </summary>
    private string getStringValue(StatisticsParameters.Value value)
    {
        switch (value.type)
        {
            case StatisticsParameters.Type.String:
                return "(string)" + value.stringValue;
            case StatisticsParameters.Type.Integer:
                return "(int)" + value.intValue;
        }
        // Reached for any value type other than String or Integer.
        return "(unknown)?????";
    }

    /// <summary>
    /// Turns the bag into one line; for example, setInt("coins", 5) with no accumulated value
    /// yields "coins=(int)5   ".
    /// </summary>
    private string readAdditionalArguments(StatisticsParameters additionalArguments)
    {
        if (additionalArguments != null)
        {
            string ret = string.Empty;
            // The accumulated value, when set, comes first with a "Sum: " prefix and a tab after
            // it.
            if (additionalArguments.accumulatedValue != null) {
                ret += "Sum: " + getStringValue(additionalArguments.accumulatedValue) + "\t";
            }

            foreach (KeyValuePair<string, StatisticsParameters.Value> pair in additionalArguments.values)
            {
                string key = pair.Key;
                StatisticsParameters.Value val = pair.Value;
                // Each pair is followed by three spaces, in dictionary enumeration order.
                ret += (key + "=" + getStringValue(val) + "   ");
            }
            return ret;

        }
        else
        {
            // A null bag prints as "NO-PARAMETERS" so that it stands apart from an empty bag,
            // which prints as an empty string.
            return "NO-PARAMETERS";
        }
    }

    public override void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        Debug.Log("[Statistics2] logRealMoneyPaymentCancel " + productId + " " + price.ToString() + " category=" + category + 
            "\n[Statistics2] " + readAdditionalArguments(additionalArguments));
    }

    public override void logRealMoneyPayment(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        Debug.Log("[Statistics2] logRealMoneyPayment " + productId + " " + price.ToString() + " category=" + category + 
            "\n[Statistics2] " + readAdditionalArguments(additionalArguments));
    }

    public override void logRealMoneyPaymentInitiated(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        Debug.Log("[Statistics2] logRealMoneyPaymentInitiated " + productId + " " + price.ToString() + " category=" + category + 
            "\n[Statistics2] " + readAdditionalArguments(additionalArguments));
    }

    public override void logInnerMoneyPayment(string product_id, int product_quantity, int price_amount, string price_currency_id, string category, StatisticsParameters additionalArguments)
    {
        Debug.Log("[Statistics2] logInnerMoneyPayment " + product_id + " " + price_amount + " currency=" + price_currency_id + " category=" + 
            category + "\n[Statistics2] " + readAdditionalArguments(additionalArguments));
    }

    public override void logFlowPoint(string category, string name)
    {
        Debug.Log("[Statistics2] logFlowPoint " + category + " " + name);
    }
    public override void logTutorialStart(string tutorial_id)
    {
        Debug.Log("[Statistics2] logTutorialStart " + tutorial_id);
    }
    public override void logTutorialFinish(string tutorial_id, TutorialState state)
    {
        Debug.Log("[Statistics2] logTutorialFinish " + tutorial_id + " " + state.ToString());
    }

    public override void logLevelLose(int level, StatisticsParameters additionalArguments)
    {
        Debug.Log("[Statistics2] logLevelLose " + level + "\t" + readAdditionalArguments(additionalArguments));
    }

    public override void logLevelWin(int level, StatisticsParameters additionalArguments)
    {
        Debug.Log("[Statistics2] logLevelWin " + level + "\t" + readAdditionalArguments(additionalArguments));
    }
    public override void logFirstSessionStep(int stepId, string stepName, long duration)
    {
        // The duration is printed unchanged as a long with an "ms" suffix.
        Debug.Log("[Statistics2] logFirstSessionStep " + "\n[Statistics2] Step Id: " + stepId + " \tStep Name: " + stepName + " \tStep Duration: " + duration + "ms");
    }

    public override void logFirstSessionFinish(FirstSessionFinishReason reason, int stepId, string stepName)
    {
        Debug.Log("[Statistics2] logFirstSessionFinish " + reason + "\n[Statistics2] Step Id: " + stepId + " \tStep Name: " + stepName);
    }

    public override void logServiceEvent(string type)
    {
        Debug.Log("[Statistics2] logServiceEvent " + type);
    }

    public override void logAhaMoment()
    {
        Debug.Log("[Statistics2] logAhaMoment");
    }

    public override void logEvent(string name, StatisticsParameters additionalArguments)
    {
        Debug.Log("[Statistics2] logEvent " + name + "\t" + readAdditionalArguments(additionalArguments));
    }

}
